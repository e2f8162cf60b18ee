/* Stand-in for the GPS receiver (a device on a serial port that sends NMEA 0183).
 * Opens a pseudo-terminal and prints its path: give it to the client as COM4 (COM4=<path>).
 * While a program holds the port open, it writes $GPRMC, $GPGGA, $GPGSA and $GPGSV for one point of
 * the route file a second, from the first point on, and starts again after the last. Speed and course
 * are those from each point to the next; the time is the current UTC time.
 * Route file: one "latitude longitude [altitude]" (decimal degrees, metres) a line, '#' starts a comment.
 * Build: gcc -O2 -o gps-receiver gps-receiver.c -lm     Run: ./gps-receiver route.txt */
#define _XOPEN_SOURCE 600
#define _DEFAULT_SOURCE
#include <fcntl.h>
#include <math.h>
#include <poll.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define MAX_POINTS 10000
#define SATELLITES 8

static double lat[MAX_POINTS], lon[MAX_POINTS], alt[MAX_POINTS];

static void sentence(int fd, const char *body)
{
    char line[128];
    unsigned char sum = 0;
    for (const char *c = body; *c; c++) sum ^= (unsigned char)*c;
    int n = snprintf(line, sizeof line, "$%s*%02X\r\n", body, sum);
    if (write(fd, line, (size_t)n) < 0) { /* the client closed the port meanwhile */ }
}

/* ddmm.mmmm,N (or dddmm.mmmm,E for a longitude) */
static char *angle(char *out, double value, int degreeDigits, char plus, char minus)
{
    long m = lround(fabs(value) * 600000.0);
    sprintf(out, "%0*ld%02ld.%04ld,%c", degreeDigits, m / 600000, m % 600000 / 10000, m % 10000, value < 0 ? minus : plus);
    return out;
}

int main(int argc, char **argv)
{
    FILE *f = argc > 1 ? fopen(argv[1], "r") : NULL;
    if (!f) { fprintf(stderr, "usage: %s ROUTE_FILE\n", argv[0]); return 2; }
    char buf[256];
    int n = 0;
    while (n < MAX_POINTS && fgets(buf, sizeof buf, f)) {
        alt[n] = 0;
        if (buf[0] != '#' && sscanf(buf, "%lf %lf %lf", &lat[n], &lon[n], &alt[n]) >= 2) n++;
    }
    fclose(f);
    if (!n) { fprintf(stderr, "%s: no points\n", argv[1]); return 2; }

    int master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) || unlockpt(master)) { perror("pty"); return 1; }
    const char *path = ptsname(master);
    int slave = open(path, O_RDWR | O_NOCTTY);
    struct termios t;
    if (slave >= 0 && tcgetattr(slave, &t) == 0) { cfmakeraw(&t); tcsetattr(slave, TCSANOW, &t); }
    if (slave >= 0) close(slave);
    signal(SIGPIPE, SIG_IGN);
    printf("%s\n", path);
    fflush(stdout);

    for (int i = 0;; i = (i + 1) % n) {
        struct pollfd p = { master, POLLOUT, 0 };
        while (poll(&p, 1, 0) >= 0 && (p.revents & POLLHUP)) usleep(100000); /* no program has the port open */
        int j = (i + 1) % n;
        double rad = M_PI / 180, dlat = (lat[j] - lat[i]) * rad, dlon = (lon[j] - lon[i]) * rad;
        double a = sin(dlat / 2) * sin(dlat / 2) + cos(lat[i] * rad) * cos(lat[j] * rad) * sin(dlon / 2) * sin(dlon / 2);
        double metres = 2 * 6371000.0 * atan2(sqrt(a), sqrt(1 - a));
        double course = fmod(atan2(sin(dlon) * cos(lat[j] * rad),
                                   cos(lat[i] * rad) * sin(lat[j] * rad) - sin(lat[i] * rad) * cos(lat[j] * rad) * cos(dlon)) / rad + 360, 360);
        time_t now = time(NULL);
        struct tm u;
        gmtime_r(&now, &u);
        char hms[16], dmy[16], la[24], lo[24], body[100];
        strftime(hms, sizeof hms, "%H%M%S.00", &u);
        strftime(dmy, sizeof dmy, "%d%m%y", &u);
        angle(la, lat[i], 2, 'N', 'S');
        angle(lo, lon[i], 3, 'E', 'W');
        snprintf(body, sizeof body, "GPRMC,%s,A,%s,%s,%.1f,%.1f,%s,,,A", hms, la, lo, metres * 1.943844, course, dmy);
        sentence(master, body);
        snprintf(body, sizeof body, "GPGGA,%s,%s,%s,1,%02d,0.9,%.1f,M,14.0,M,,", hms, la, lo, SATELLITES, alt[i]);
        sentence(master, body);
        sentence(master, "GPGSA,A,3,02,05,07,12,15,19,24,29,,,,,1.6,0.9,1.3");
        for (int m = 0; m < SATELLITES / 4; m++) {            /* satellites drift 1 degree of azimuth a minute */
            int s = m * 4, o = snprintf(body, sizeof body, "GPGSV,%d,%d,%02d", SATELLITES / 4, m + 1, SATELLITES);
            static const int prn[SATELLITES] = { 2, 5, 7, 12, 15, 19, 24, 29 };
            for (int k = s; k < s + 4; k++)
                o += snprintf(body + o, sizeof body - (size_t)o, ",%02d,%02d,%03ld,%02d", prn[k], 15 + k * 9,
                              (k * 45 + now / 60) % 360, 30 + k * 2);
            sentence(master, body);
        }
        sleep(1);
    }
}
