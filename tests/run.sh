#!/bin/bash
# Builds the program and its tests, runs each test in a process of its own (the program's start, its message loop and
# its single-instance lock are per process) with xunit's console runner under mono, each in an Xvfb of its own (a
# display that earlier programs used now and then left a later one's message loop waiting), and ends with the
# line "N passed, N failed". Exit status is non-zero when a test fails. Arguments: test names (Class or Class.Method)
# to run only those.
cd "$(dirname "$0")/.."
dotnet build tests/DraroDor.Tests/DraroDor.Tests.csproj -c Release -nologo -v q || exit 2
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
dll=tests/DraroDor.Tests/bin/Release/net48/DraroDor.Tests.dll
export MONO_IOMAP=all
# A home of its own: Mono keeps the file dialog's last folder in ~/.mono, and a folder since removed (an earlier
# clone's) left the GPS preferences' file dialog waiting.
home=$(mktemp -d); trap 'rm -rf "$home"' EXIT; export HOME=$home
tests=$(for f in tests/DraroDor.Tests/*Tests.cs; do
    awk -v c="$(basename "$f" .cs)" '/\[(Fact|Theory)/ { t = 1; next } t && match($0, /public void [A-Za-z0-9_]+/) { print c "." substr($0, RSTART + 12, RLENGTH - 12); t = 0 }' "$f"
done)
passed=0; failed=0; skipped=0
for t in $tests; do
    if [ $# -gt 0 ]; then want=no; for a in "$@"; do [[ $t == $a || $t == $a.* ]] && want=yes; done; [ $want = yes ] || continue; fi
    # A run that hangs, or whose program never came up (seen once in a full run), is tried up to four times; mono
    # writes its threads' stacks when it is stopped (SIGQUIT).
    for try in 1 2 3 4; do
        out=$(timeout 100 xvfb-run -a -s "-screen 0 480x640x24" timeout -k 5 -s QUIT 85 mono "$runner" "$dll" -method "DraroDor.Tests.$t" -parallel none -noshadow 2>&1)
        grep -qE 'Total: [0-9]+' <<< "$out" && ! grep -q 'waited in vain for start$' <<< "$out" && break
        echo "hung or not started: $t (try $try)"
    done
    summary=$(grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' <<< "$out" | tail -1)
    read -r total errors fails skips <<< "$(grep -oE '[0-9]+' <<< "$summary" | tr '\n' ' ')"
    if [ -z "$summary" ] || [ "${total:-0}" -eq 0 ] || [ $((errors + fails)) -gt 0 ]; then
        failed=$((failed + 1)); echo "FAIL $t"; echo "$out" | sed -n '/\[FAIL\]/,/Finished:/p' | head -40
        [ -z "$summary" ] && echo "$out" | grep -E '^"|MiteVo|SyteZa|DraroDor' | head -40
    elif [ "${skips:-0}" -gt 0 ]; then skipped=$((skipped + 1)); echo "skip $t"
    else passed=$((passed + 1)); echo "ok   $t"; fi
done
echo "$passed passed, $failed failed, $skipped skipped"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
