/*
 * Decodes one incoming message of the DORLELIO TCP protocol. The constructor decrypts the received
 * bytes with Rijndael, optionally unzips the first archive entry, and reads a common header: a
 * login flag, a command code, a sequence number, then either a device ID string or a driver ID.
 * The caller then looks at Command and calls the one payload method that matches it. That method
 * reads the remaining fields in a fixed order from the shared BinaryReader and hands them back
 * through out parameters. The m_isReceived flag gates every payload method, so each instance
 * yields at most one payload, and a failed read always comes back as false plus default values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using SyteZa.MiteVo.Enums;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.Addresses;
using Mitevo.Update.IO;
using SyteZa.ClientServer.Formatting;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.GeoUtils;
using Mitevo.Drabetro.Tariffs2;
using Tariff2 = SyteZa.MiteVo.Tariffs2;
using System.Linq;
using SyteZa.MiteVo;
using Mitevo.Common.DRABETRO.DataStructures;

namespace SyteZa.DORLELIO.TCPCore
{
    /// <summary>
    /// Holds the decryption stream chain and the parsed header for a single received buffer.
    /// Nothing resets m_isReceived, so after one payload method has run, every other payload method
    /// on the same instance returns its defaults.
    /// </summary>
    public class ReceiveCommand
    {
        /// <summary>
        /// Filled from the header only when the login flag is true; otherwise it stays empty.
        /// </summary>
        private string m_strDeviceID;
        /// <summary>
        /// Bottom of the stream chain, wrapping the raw encrypted bytes. It is also the source of
        /// CommandSize.
        /// </summary>
        private readonly MemoryStream m_memStream;
        /// <summary>
        /// Sits on top of the chain, reading from the zip stream when compressed or straight from
        /// the crypto stream otherwise. After the header it is positioned at the first payload
        /// field, and every payload method continues from that point.
        /// </summary>
        private readonly BinaryReader m_binReader;
        /// <summary>
        /// Stays Nothing if the header fails before its command field is read.
        /// </summary>
        private DorlelioCommand m_command;
        /// <summary>
        /// Stays -1 unless the header carries a false login flag, in which case the header supplies
        /// this value.
        /// </summary>
        private int m_driverID;
        private readonly string m_strCarID;
        /// <summary>
        /// Defaults to true. The header's first byte overwrites it and decides which identity field
        /// follows in the header.
        /// </summary>
        private bool m_login;
        /// <summary>
        /// A header failure clears this flag, so every payload method then returns its defaults
        /// without touching the stream again.
        /// </summary>
        private bool m_isReceived;
        //порядковый номер сообщения с клиента
        private int m_commandNumber;

        /// <summary>
        /// bytIn is wrapped by MemoryStream without being copied. isCompress must match how the
        /// sender packed the buffer, because the stream chain is built differently for the two
        /// cases.
        /// </summary>
        public ReceiveCommand(byte[] bytIn, bool isCompress)
        {
            m_cryptoService = new RijndaelManaged();
            // 128 bits gives a 16-byte array, a valid Rijndael key size. The IV must equal the
            // 128-bit default block size, and the same 16-byte array satisfies that.
            m_secretKey = StringToByte("<encryption-key>", 128);
            m_cryptoService.Key = m_secretKey;
            m_cryptoService.IV = m_secretKey;
            m_memStream = new MemoryStream(bytIn);
            // CreateDecryptor takes the Key and IV assigned just above, so they must be set before
            // this line. Decryption runs lazily as the reader pulls bytes, so key or padding
            // errors surface inside the later try blocks, not here.
            m_cryptStream = new CryptoStream(m_memStream, m_cryptoService.CreateDecryptor(), CryptoStreamMode.Read);
            if (isCompress)
            {
                // The ZipInputStream is built over the decrypted bytes, so the sender must
                // compress first and encrypt second.
                m_zipStream = new ZipInputStream(m_cryptStream);
                // Moves the zip stream to the start of the first entry's data; only this entry is
                // ever read. This call is outside any try, so an exception here propagates out of
                // the constructor.
                m_zipStream.GetNextEntry();
                // With Encoding.Unicode, ReadString expects UTF-16LE text: a 7-bit-encoded byte
                // count followed by two bytes per character. For example, "ab" arrives as the byte
                // 0x04 followed by four bytes.
                m_binReader = new BinaryReader(m_zipStream, Encoding.Unicode);
            }
            else
            {
                // Uses the same encoding as the compressed path, so the header and payload layouts
                // are identical either way.
                m_binReader = new BinaryReader(m_cryptStream, Encoding.Unicode);
            }
            // These defaults are set before ReadInformation so the header can overwrite them.
            // Moving them after the call would wipe out the parsed header.
            m_strDeviceID = "";
            m_driverID = -1;
            m_strCarID = "";
            m_login = true;
            m_command = DorlelioCommand.Nothing;
            m_isReceived = true;
            // Reads the header now, which leaves the reader positioned at the first payload field.
            ReadInformation();
        }

        /// <summary>
        /// Empty unless the header's login flag was true.
        /// </summary>
        public string DeviceID
        {
            get
            {
                return m_strDeviceID;
            }
        }

        public DorlelioCommand Command
        {
            get
            {
                return m_command;
            }
        }

        public int DriverID
        {
            get
            {
                return m_driverID;
            }
        }

        public string CarID
        {
            get
            {
                return m_strCarID;
            }
        }

        /// <summary>
        /// Also true when the header could not be read at all, because true is the constructor
        /// default.
        /// </summary>
        public bool IsLogin
        {
            get
            {
                return m_login;
            }
        }

        //Порядковый номер команды
        public int CommandNumber
        {
            // Zero if the header failed before reaching this field, since the field has no
            // explicit initializer.
            get
            {
                return m_commandNumber;
            }
        }

        /// <summary>
        /// Length of the raw encrypted input buffer, not of the decrypted or unzipped payload.
        /// </summary>
        public long CommandSize
        {
            get
            {
                return m_memStream.Length;
            }
        }

        //алгоритм шифровки данных
        private readonly SymmetricAlgorithm m_cryptoService;
        private readonly byte[] m_secretKey;
        /// <summary>
        /// Middle of the chain: decrypts m_memStream on demand. SendMessage is the only method that
        /// flushes it directly.
        /// </summary>
        private readonly CryptoStream m_cryptStream;
        /// <summary>
        /// Null when the message was not compressed; in that case the reader sits directly on
        /// m_cryptStream.
        /// </summary>
        private readonly ZipInputStream m_zipStream;
        /// <summary>
        /// Builds a keySize/8-byte array from the leading characters of strData, one byte per
        /// character via Convert.ToByte, which throws OverflowException for any character above
        /// 255. Longer strings are cut off and shorter ones leave trailing zero bytes. For example,
        /// keySize 128 with "abc" gives 16 bytes: 97, 98, 99 and thirteen zeros.
        /// </summary>
        private static byte[] StringToByte(string strData, int keySize)
        {
            int intKeySize = keySize / 8;
            byte[] bytData = new byte[intKeySize];
            int intLength = strData.Length;
            if (intLength > intKeySize)
            {
                intLength = intKeySize;
            }
            for (int intCount = 0; intCount <= intLength - 1; intCount++)
            {
                bytData[intCount] = Convert.ToByte(strData[intCount]);
            }
            return bytData;
        }

        /// <summary>
        /// Header layout is one boolean byte, an Int32 command, an Int32 sequence number, then
        /// either a length-prefixed device ID string (login true) or an Int32 driver ID (login
        /// false). Each field is assigned as soon as it is read, so a failure part-way keeps the
        /// fields already read and leaves the rest at their constructor defaults.
        /// </summary>
        private void ReadInformation()
        {
            try
            {
                m_login = m_binReader.ReadBoolean();
                // The cast does not check the value, so an unknown code becomes an undefined
                // DorlelioCommand rather than an error.
                m_command = (DorlelioCommand)m_binReader.ReadInt32();
                m_commandNumber = m_binReader.ReadInt32();
                if (m_login)
                {
                    m_strDeviceID = m_binReader.ReadString();
                }
                else
                {
                    m_driverID = m_binReader.ReadInt32();
                }
            }
            catch
            {
                // Any exception marks the whole message unreadable, including a decryption or
                // padding error raised by the crypto stream.
                m_isReceived = false;
            }
        }

        #region Чтение входящих сообщений
        #region Ответы на запросы сервера
        /// <summary>
        /// Payload is two Int32 values: the command being answered, then the answer code. Neither
        /// cast checks its range.
        /// </summary>
        public bool LoginAnswer(out DorlelioCommand cmd, out DorlelioAnswer answer)
        {
            if (m_isReceived)
            {
                try
                {
                    cmd = (DorlelioCommand)m_binReader.ReadInt32();
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    // Closing the reader also closes the streams beneath it, so no further reads
                    // are possible on this instance.
                    m_binReader.Close();
                    // The flag is cleared on success as well as on failure, so any later payload
                    // call on this instance returns false.
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            // Reached when the flag was already cleared or after an exception. Any half-read
            // values are overwritten with fixed defaults.
            cmd = DorlelioCommand.Nothing;
            answer = DorlelioAnswer.Failure;
            return false;
        }

        /// <summary>
        /// Reads four consecutive strings in a fixed order: device ID, owner, platform, version. A
        /// short payload fails as a whole, and all four outputs come back empty.
        /// </summary>
        public bool Login(out string strDeviceID, out string strOwner, out string strPlatform, out string strVersion)
        {
            if (m_isReceived)
            {
                try
                {
                    strDeviceID = m_binReader.ReadString();
                    strOwner = m_binReader.ReadString();
                    strPlatform = m_binReader.ReadString();
                    strVersion = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strDeviceID = strOwner = strPlatform = strVersion = string.Empty;
            return false;
        }

        /// <summary>
        /// Like Login, but with user and password in place of version, giving five strings. Nothing
        /// in the stream names the fields, so the order must match the sender exactly.
        /// </summary>
        public bool LoginRegistration(out string strDeviceID, out string strOwner, out string strPlatform, out string strUser, out string strPassword)
        {
            if (m_isReceived)
            {
                try
                {
                    strDeviceID = m_binReader.ReadString();
                    strOwner = m_binReader.ReadString();
                    strPlatform = m_binReader.ReadString();
                    strUser = m_binReader.ReadString();
                    strPassword = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strDeviceID = "";
            strOwner = "";
            strPlatform = "";
            strUser = "";
            strPassword = "";
            return false;
        }

        /// <summary>
        /// Two strings, user then password, in the same shape as AddDriverToDevice.
        /// </summary>
        public bool DriverRegistration(out string strUser, out string strPassword)
        {
            if (m_isReceived)
            {
                try
                {
                    strUser = m_binReader.ReadString();
                    strPassword = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strUser = "";
            strPassword = "";
            return false;
        }

        /// <summary>
        /// An Int32 driver ID followed by the car ID string. On failure it yields -1 and empty, the
        /// same sentinels the constructor uses for a missing driver and car.
        /// </summary>
        public bool CarRegistration(out int driverID, out string strCarID)
        {
            if (m_isReceived)
            {
                try
                {
                    driverID = m_binReader.ReadInt32();
                    strCarID = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverID = -1;
            strCarID = "";
            return false;
        }

        /// <summary>
        /// Диспетчер просит сделать регистрацию указанного телефонного номера
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public bool RegisterDriver(out string phoneNumber)
        {
            // The output is preset before the gate, so a read that throws leaves phoneNumber
            // empty. result becomes true only after the reader has been closed.
            phoneNumber = string.Empty;
            bool result = false;
            if (m_isReceived)
            {
                try
                {
                    phoneNumber = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    result = true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Просим ввести логин и пароль для привязки водителя 
        /// </summary>
        public bool AddDriverToDevice(out string strUser, out string strPassword)
        {
            // Payload is user then password strings, the same shape as DriverRegistration.
            if (m_isReceived)
            {
                try
                {
                    strUser = m_binReader.ReadString();
                    strPassword = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strUser = string.Empty;
            strPassword = string.Empty;
            return false;
        }

        /// <summary>
        /// пользователь выбрал машину для привязки
        /// </summary>
        public bool AddCarToDriver(out int driverId, out string strCarNumber)
        {
            // An Int32 driver ID followed by the car number string. On failure it returns -1 and
            // empty.
            if (m_isReceived)
            {
                try
                {
                    driverId = m_binReader.ReadInt32();
                    strCarNumber = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverId = -1;
            strCarNumber = string.Empty;
            return false;
        }


        #endregion
        /// <summary>
        /// A single boolean byte, where any nonzero byte reads as true. On failure the output is
        /// false.
        /// </summary>
        public bool GetCanGroupWorkWithoutGPS(out bool canGroupWorkWithoutGPS)
        {
            if (m_isReceived)
            {
                try
                {
                    canGroupWorkWithoutGPS = m_binReader.ReadBoolean();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            canGroupWorkWithoutGPS = false;
            return false;
        }

        /// <summary>
        /// Layout is an Int32 driver ID, the message ID as text, the message string, an Int32 voice
        /// length, and then that many voice bytes. A message without voice is sent with length 0.
        /// </summary>
        public bool SendMessage(out int driverID, out decimal messageID, out string strMessage, out byte[] voice)
        {
            if (m_isReceived)
            {
                try
                {
                    driverID = m_binReader.ReadInt32();
                    // The ID travels as a string and is parsed by Convert.ToDecimal under the
                    // current culture. A FormatException is caught and fails the whole read.
                    messageID = Convert.ToDecimal(m_binReader.ReadString());
                    strMessage = m_binReader.ReadString();
                    int intLength = m_binReader.ReadInt32();
                    // ReadBytes throws for a negative length, and returns a shorter array if the
                    // stream ends early, so voice.Length can be below intLength without any error.
                    voice = m_binReader.ReadBytes(intLength);
                    // Runs after every field has been read, so it cannot change the values being
                    // returned.
                    m_cryptStream.Flush();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            // A messageID of -1 and an empty, non-null voice array mark failure.
            driverID = -1;
            messageID = -1;
            strMessage = string.Empty;
            voice = new byte[0];
            return false;
        }

        /// <summary>
        /// The message ID as decimal text, followed by a single status byte. The status is one byte
        /// here, unlike the Int32-coded enums in several other methods.
        /// </summary>
        public bool SendMessageStatus(out decimal messageID, out MessageStatus status)
        {
            if (m_isReceived)
            {
                try
                {
                    messageID = Convert.ToDecimal(m_binReader.ReadString());
                    status = (MessageStatus)m_binReader.ReadByte();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            messageID = -1;
            // Delegate is the fallback status, so the return value is the only reliable sign of
            // failure.
            status = MessageStatus.Delegate;
            return false;
        }

        /// <summary>
        /// Reads an Int32 count, then for each address six strings and two floats. Object
        /// initializer assignments run in the order written, so the listed order (country, city,
        /// street, house, postal code, object name) is exactly the order on the wire. A count of 0
        /// yields an empty list, while any failure discards the partial list and returns null.
        /// </summary>
        public bool ReadAddresses(out List<AddressInfo> addressInfos)
        {
            if (m_isReceived)
            {
                try
                {
                    int intCount = m_binReader.ReadInt32();
                    addressInfos = new List<AddressInfo>();
                    for (int intAdr = 0; intAdr < intCount; intAdr++)
                    {
                        var addressInfo = new AddressInfo
                                              {
                                                  CountryName = m_binReader.ReadString(),
                                                  CityName = m_binReader.ReadString(),
                                                  StreetName = m_binReader.ReadString(),
                                                  HouseNumber = m_binReader.ReadString(),
                                                  PostalCode = m_binReader.ReadString(),
                                                  ObjectName = m_binReader.ReadString()
                                              };
                        // Coordinates are 4-byte floats here, whereas GetDistricts and the driver
                        // readers use 8-byte doubles. This line relies on AddressInfo providing a
                        // GeoPoint instance; if that were null, the resulting exception would be
                        // caught and the read reported as failed.
                        addressInfo.GeoPoint.Latitude = m_binReader.ReadSingle();
                        addressInfo.GeoPoint.Longitude = m_binReader.ReadSingle();
                        addressInfos.Add(addressInfo);
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            addressInfos = null;
            return false;
        }

        /// <summary>
        /// One raw byte with no enum cast; 0 is returned on failure.
        /// </summary>
        public bool SetGPSStatus(out byte gps)
        {
            if (m_isReceived)
            {
                try
                {
                    gps = m_binReader.ReadByte();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            gps = 0;
            return false;
        }

        /// <summary>
        /// The payload length depends on the header command. Every variant starts with three
        /// floats: latitude, longitude, speed. SetLocation2, UpdateLocation2 and SetGeoLocationData
        /// add a GPS status byte, and UpdateLocation2 and SetGeoLocationData also add an Int64 tick
        /// count. For example, an UpdateLocation2 payload is 4+4+4+1+8 = 21 bytes, while a plain
        /// variant is 12.
        /// </summary>
        public bool GetGeoLocationData(out float latitude, out float longitude, out float speed, out byte gpsStatus, out DateTime utcTime)
        {
            if (m_isReceived)
            {
                try
                {
                    latitude = m_binReader.ReadSingle();
                    longitude = m_binReader.ReadSingle();
                    speed = m_binReader.ReadSingle();
                    // Variants without a status byte are treated as having a GPS fix.
                    gpsStatus = (byte)GPSConnection.Found;
                    if (Command == DorlelioCommand.SetLocation2 || Command == DorlelioCommand.UpdateLocation2 || Command == DorlelioCommand.SetGeoLocationData)
                    {
                        gpsStatus = m_binReader.ReadByte();
                    }
                    // Variants without a timestamp get the server's current UTC time at the moment
                    // of parsing.
                    utcTime = DateTime.UtcNow;
                    if (Command == DorlelioCommand.UpdateLocation2 || Command == DorlelioCommand.SetGeoLocationData)
                    {
                        // The Int64 is a DateTime tick count and produces Kind Unspecified. A
                        // value outside the DateTime range throws and fails the read.
                        utcTime = new DateTime(m_binReader.ReadInt64());
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch (Exception)
                {
                    m_isReceived = false;
                }
            }
            // Failure sentinels: 90 and 180 are the extreme latitude and longitude, and GPS is
            // marked NotFound. The time here is local Now, not UtcNow as on the success path.
            latitude = 90f;
            longitude = 180f;
            speed = 0;
            utcTime = DateTime.Now;
            gpsStatus = (byte)GPSConnection.NotFound;
            return false;
        }

        /// <summary>
        /// The status is a single byte cast to ClientStatus. AnswerDriverInfo reads the same enum
        /// as an Int32.
        /// </summary>
        public bool SetStatus(out ClientStatus status)
        {
            if (m_isReceived)
            {
                try
                {
                    status = (ClientStatus)m_binReader.ReadByte();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            // Free is the fallback, which is also a value a valid message can carry, so check the
            // return value.
            status = ClientStatus.Free;
            return false;
        }

        /// <summary>
        /// Two Int32 values, order ID then district ID; both are -1 on failure.
        /// </summary>
        public bool SetOrderDestination(out int orderID, out int districtId)
        {
            if (m_isReceived)
            {
                try
                {
                    orderID = m_binReader.ReadInt32();
                    districtId = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            orderID = -1;
            districtId = -1;
            return false;
        }

        /// <summary>
        /// The outputs are cleared before the gate. If the second read fails, oldPassword keeps the
        /// value already read even though the method returns false.
        /// </summary>
        public bool ChangePassword(out string oldPassword, out string newPassword)
        {
            oldPassword = string.Empty;
            newPassword = string.Empty;
            if (m_isReceived)
            {
                try
                {
                    oldPassword = m_binReader.ReadString();
                    newPassword = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads one preformatted string. Unlike most methods here, the catch also closes the
        /// reader, so the stream chain is released on failure too.
        /// </summary>
        public bool SetDriversCarProperties(out string formattedCarProperties)
        {
            formattedCarProperties = string.Empty;
            if (m_isReceived)
            {
                try
                {
                    formattedCarProperties = m_binReader.ReadString();
                    
                    m_binReader.Close();
                    m_isReceived = false;

                    return true;
                }
                catch
                {
                    m_binReader.Close();
                    m_isReceived = false;
                }
            }
            return false;
        }

        /// <summary>
        /// сообщение от диспетчера
        /// </summary>
        public bool ReceiveMessage(out decimal messageID, out string strMessage, out byte[] voice, out string strDescription, out int senderId, out DateTime serverTime)
        {
            // Layout is the decimal ID as text, the message text, an Int32 voice length with the
            // voice bytes, a description string, an Int32 sender ID, and an Int64 server tick
            // count. It differs from SendMessage by having no leading driver ID and by the
            // trailing description, sender and time.
            if (m_isReceived)
            {
                try
                {
                    messageID = Convert.ToDecimal(m_binReader.ReadString());
                    strMessage = m_binReader.ReadString();
                    int intLength = m_binReader.ReadInt32();
                    voice = m_binReader.ReadBytes(intLength);
                    strDescription = m_binReader.ReadString();
                    senderId = m_binReader.ReadInt32();
                    serverTime = new DateTime(m_binReader.ReadInt64());
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            messageID = -1;
            strMessage = strDescription = string.Empty;
            voice = new byte[0];
            // The fallback time is local Now, while a successful read carries the sender's ticks.
            serverTime = DateTime.Now;
            senderId = -1;
            return false;
        }

        //вадитель принял настройки из диспечерской
        public bool AnswerSmallEmployeeGroupSettings(out bool allowWorkWithoutGPS, out bool allowChangeFare)
        {
            // Two boolean bytes: work without GPS first, fare change second. Both default to false
            // when unreadable.
            if (m_isReceived)
            {
                try
                {
                    allowWorkWithoutGPS = m_binReader.ReadBoolean();
                    allowChangeFare = m_binReader.ReadBoolean();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            allowChangeFare = false;
            allowWorkWithoutGPS = false;
            return false;
        }

        /// <summary>
        /// A single boolean byte; false on failure.
        /// </summary>
        public bool GetUseTaximeterSettings(out bool useTaximeter)
        {
            if (m_isReceived)
            {
                try
                {
                    useTaximeter = m_binReader.ReadBoolean();

                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            useTaximeter = false;
            return false;
        }

        /// <summary>
        /// входящий файл от диспетчера
        /// </summary>
        public bool ReceiveFile(out string strDirectory, out byte[] file, out string strDescription, out DateTime serverTime)
        {
            // Layout is a directory string, an Int32 length, the file bytes, a description string,
            // and an Int64 server tick count. The whole file body is held in memory as one array.
            if (m_isReceived)
            {
                try
                {
                    strDirectory = m_binReader.ReadString();
                    int intLength = m_binReader.ReadInt32();
                    // If the stream ends early, ReadBytes returns fewer bytes without an error.
                    // The following ReadString then hits the end of the stream, and the whole read
                    // fails.
                    file = m_binReader.ReadBytes(intLength);
                    strDescription = m_binReader.ReadString();
                    serverTime = new DateTime(m_binReader.ReadInt64());
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strDirectory = "";
            file = new byte[0];
            strDescription = "";
            serverTime = DateTime.Now;
            return false;
        }

        /// <summary>
        /// входящая строка ид из базы диспетчерской
        /// </summary>
        public bool ReceiveIDString(out int stringID, out int number, out string strSender, out string strDescription, out DateTime serverTime)
        {
            // Two Int32 values (string ID, then number), sender and description strings, and an
            // Int64 server tick count.
            if (m_isReceived)
            {
                try
                {
                    stringID = m_binReader.ReadInt32();
                    number = m_binReader.ReadInt32();
                    strSender = m_binReader.ReadString();
                    strDescription = m_binReader.ReadString();
                    serverTime = new DateTime(m_binReader.ReadInt64());
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            stringID = -1;
            number = -1;
            strSender = "";
            strDescription = "";
            serverTime = DateTime.Now;
            return false;
        }

        /// <summary>
        /// Reads a position as two 8-byte doubles, latitude first. geoPosition is null on failure,
        /// so callers must check the return value before using it.
        /// </summary>
        public bool GetDistricts(out LatLong geoPosition)
        {
            if (m_isReceived)
            {
                try
                {
                    var latLong = new LatLong();
                    latLong.Latitude = m_binReader.ReadDouble();
                    latLong.Longitude = m_binReader.ReadDouble();
                    geoPosition = latLong;

                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            geoPosition = null;
            return false;
        }

        /// <summary>
        /// A single Int32 driver ID; GetCars uses the identical layout.
        /// </summary>
        public bool GetDriverInfo(out int driverID)
        {
            if (m_isReceived)
            {
                try
                {
                    driverID = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverID = -1;
            return false;
        }

        /// <summary>
        /// A single Int32 driver ID, with -1 on failure.
        /// </summary>
        public bool GetCars(out int driverID)
        {
            if (m_isReceived)
            {
                try
                {
                    driverID = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverID = -1;
            return false;
        }

        /// <summary>
        /// A device ID string, an Int32 driver ID, a car ID string, and an Int32 template database
        /// ID. Every numeric output is -1 on failure.
        /// </summary>
        public bool GetRegistration(out string strDeviceID, out int driverID, out string strCarID, out int templateDatabaseID)
        {
            if (m_isReceived)
            {
                try
                {
                    strDeviceID = m_binReader.ReadString();
                    driverID = m_binReader.ReadInt32();
                    strCarID = m_binReader.ReadString();
                    templateDatabaseID = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strDeviceID = "";
            driverID = -1;
            strCarID = "";
            templateDatabaseID = -1;
            return false;
        }

        /// <summary>
        /// Same as GetRegistration without the trailing template database ID.
        /// </summary>
        public bool GetAuthentication(out string strDeviceID, out int driverID, out string strCarID)
        {
            if (m_isReceived)
            {
                try
                {
                    strDeviceID = m_binReader.ReadString();
                    driverID = m_binReader.ReadInt32();
                    strCarID = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strDeviceID = "";
            driverID = -1;
            strCarID = "";
            return false;
        }

        /// <summary>
        /// должен отвязать от клиентского устройства водителя
        /// </summary>
        public bool GetRemoveDriverFromDevice(out string strDeviceID, out int driverID)
        {
            // A device ID string, then an Int32 driver ID.
            if (m_isReceived)
            {
                try
                {
                    strDeviceID = m_binReader.ReadString();
                    driverID = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strDeviceID = "";
            driverID = -1;
            return false;
        }

        /// <summary>
        /// The dispatcher list travels as one string, which ObjectFormatter.Default.Unformat turns
        /// back into an object. If that object is of another type, the cast throws
        /// InvalidCastException, which is caught like any read error.
        /// </summary>
        public bool AnswerActiveDispatchers(out ActiveManagerInfo[] dispatchers)
        {
            if (m_isReceived)
            {
                try
                {
                    string serializedDispatchers = m_binReader.ReadString();
                    dispatchers = (ActiveManagerInfo[])ObjectFormatter.Default.Unformat(serializedDispatchers, typeof(ActiveManagerInfo[]));
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            dispatchers = null;
            return false;
        }

        /// <summary>
        /// An Int32 driver ID followed by the driver name and car number strings.
        /// </summary>
        public bool GetAnswerAutoAuthorization(out int driverID, out string driverName, out string carNumber)
        {
            if (m_isReceived)
            {
                try
                {
                    driverID = m_binReader.ReadInt32();
                    driverName = m_binReader.ReadString();
                    carNumber = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverID = -1;
            driverName = string.Empty;
            carNumber = string.Empty;
            return false;
        }

        /// <summary>
        /// Only the file name string is read.
        /// </summary>
        public bool GetFile(out string strFileName)
        {
            if (m_isReceived)
            {
                try
                {
                    strFileName = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strFileName = "";
            return false;
        }

        /// <summary>
        /// приложение делает запрос на обновление
        /// </summary>
        public bool GetAppLatestVersion(out string strAppName, out string strAppVersion)
        {
            // A name string, then an optional version string.
            if (m_isReceived)
            {
                try
                {
                    strAppName = m_binReader.ReadString();
                    // This inner try lets a payload that ends after the name still succeed with an
                    // empty version. A failure on the name itself goes to the outer catch.
                    try
                    {
                        strAppVersion = m_binReader.ReadString();
                    }
                    catch
                    {
                        strAppVersion = string.Empty;
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strAppVersion = string.Empty;
            strAppName = string.Empty;
            return false;
        }

        /// <summary>
        /// An application name string followed by a formatted string that holds an AppFileInfo
        /// array. appFiles is null on failure.
        /// </summary>
        public bool GetAppLatestFileUpdates(out string strAppName, out AppFileInfo[] appFiles)
        {
            if (m_isReceived)
            {
                try
                {
                    strAppName = m_binReader.ReadString();
                    string changesAsString = m_binReader.ReadString();
                    appFiles = (AppFileInfo[])ObjectFormatter.Default.Unformat(changesAsString, typeof(AppFileInfo[]));
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strAppName = string.Empty;
            appFiles = null;
            return false;
        }
        #region Ответы сервера на запросы с телефона
        /// <summary>
        /// A success flag comes first. When it is true, two independently length-prefixed arrays
        /// follow, IDs then names; their lengths are never compared, so callers pairing them by
        /// index must check. When the flag is false nothing more is read, yet the method still
        /// returns true with empty arrays. The return value reports whether parsing worked, and
        /// success carries the sender's flag.
        /// </summary>
        public bool AnswerDrivers(out int[] driverID, out string[] driverName, out bool success)
        {
            if (m_isReceived)
            {
                try
                {
                    success = m_binReader.ReadBoolean();
                    if (success)
                    {
                        int intLength;
                        intLength = m_binReader.ReadInt32();
                        // A negative length makes this allocation throw, which is caught and
                        // reported as failure.
                        driverID = new int[intLength];
                        for (int intCount = 0; intCount < intLength; intCount++)
                        {
                            driverID[intCount] = m_binReader.ReadInt32();
                        }
                        intLength = m_binReader.ReadInt32();
                        driverName = new string[intLength];
                        for (int intCount = 0; intCount < intLength; intCount++)
                        {
                            driverName[intCount] = m_binReader.ReadString();
                        }
                    }
                    else
                    {
                        driverID = new int[0];
                        driverName = new string[0];
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverID = new int[0];
            driverName = new string[0];
            success = false;
            return false;
        }

        /// <summary>
        /// An Int32 count, then for each district an Int32 ID followed by a name string, read in
        /// initializer order.
        /// </summary>
        public bool AnswerGetDistricts(out District[] districts)
        {
            if (m_isReceived)
            {
                try
                {
                    int intLength = m_binReader.ReadInt32();
                    var districtsData = new List<District>();
                    for (int intCount = 0; intCount < intLength; intCount++)
                    {
                        var district = new District
                                       {
                                           Id = m_binReader.ReadInt32(),
                                           Name = m_binReader.ReadString()
                                       };
                        districtsData.Add(district);
                    }
                    districts = districtsData.ToArray();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            // Null on failure, not an empty array.
            districts = null;
            return false;
        }

        /// <summary>
        /// Reads a success flag and, when it is set, an Int32 driver ID followed by a driver
        /// record. The record holds an Int32 ID, a name, an Int32 status, an Int32 phone count with
        /// each phone as an Int32 type and a number string, and finally two doubles for the
        /// position. The outer driverID and info.DriverID come from two separate wire fields and
        /// are not checked against each other.
        /// </summary>
        public bool AnswerDriverInfo(out int driverID, out ActiveDriverInfo info, out bool success)
        {
            if (m_isReceived)
            {
                try
                {
                    success = m_binReader.ReadBoolean();
                    if (success)
                    {
                        driverID = m_binReader.ReadInt32();
                        info = new ActiveDriverInfo
                                   {
                                       DriverID = m_binReader.ReadInt32(),
                                       DriverName = m_binReader.ReadString(),
                                       DriverStatus = (ClientStatus)m_binReader.ReadInt32()
                                   };
                        int numberOfPhones = m_binReader.ReadInt32();
                        info.DriverPhones = new Phone[numberOfPhones];

                        for (int intCount = 0; intCount < numberOfPhones; intCount++)
                        {
                            info.DriverPhones[intCount] = new Phone
                                                              {
                                                                  Type = (PhoneType)
                                                                         m_binReader.ReadInt32(),
                                                                  Number = m_binReader.ReadString()
                                                              };
                        }
                        // C# evaluates arguments left to right, so the first double on the wire
                        // becomes the first constructor argument.
                        info.GeoPoint = new LatLong(m_binReader.ReadDouble(), m_binReader.ReadDouble());
                    }
                    else
                    {
                        // A false flag still counts as a parsed answer: driverID is -1, info is an
                        // empty ActiveDriverInfo, and true is returned.
                        driverID = -1;
                        info = new ActiveDriverInfo();
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverID = -1;
            info = new ActiveDriverInfo();
            success = false;
            return false;
        }

        /// <summary>
        /// Same shape as AnswerDrivers, but both arrays hold strings: car IDs then car models, each
        /// with its own Int32 length.
        /// </summary>
        public bool AnswerCars(out string[] strCarID, out string[] strCarModel, out bool success)
        {
            if (m_isReceived)
            {
                try
                {
                    success = m_binReader.ReadBoolean();
                    if (success)
                    {
                        int intLength = m_binReader.ReadInt32();
                        strCarID = new string[intLength];
                        for (int intCount = 0; intCount < intLength; intCount++)
                        {
                            strCarID[intCount] = m_binReader.ReadString();
                        }
                        intLength = m_binReader.ReadInt32();
                        strCarModel = new string[intLength];
                        for (int intCount = 0; intCount < intLength; intCount++)
                        {
                            strCarModel[intCount] = m_binReader.ReadString();
                        }
                    }
                    else
                    {
                        strCarID = new string[0];
                        strCarModel = new string[0];
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strCarID = new string[0];
            strCarModel = new string[0];
            success = false;
            return false;
        }

        /// <summary>
        /// Unlike AnswerCars, there is no success flag, and a single count covers interleaved pairs
        /// (ID then number for each car). The two arrays therefore always have equal length.
        /// </summary>
        public bool SimpleAnswerCars(out string[] strCarID, out string[] strCarNumber)
        {
            if (m_isReceived)
            {
                try
                {
                    int count = m_binReader.ReadInt32();
                    strCarID = new string[count];
                    strCarNumber = new string[count];
                    for (int intCount = 0; intCount < count; intCount++)
                    {
                        strCarID[intCount] = m_binReader.ReadString();
                        strCarNumber[intCount] = m_binReader.ReadString();
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            strCarID = new string[0];
            strCarNumber = new string[0];
            return false;
        }

        /// <summary>
        /// A success flag and an Int32 count, then that many driver records. Each record is laid
        /// out as in AnswerDriverInfo (ID, name, Int32 status, phones, two doubles) but without the
        /// separate leading driver ID.
        /// </summary>
        public bool AnswerActiveDrivers(out ActiveDriverInfo[] drivers, out bool success)
        {
            if (m_isReceived)
            {
                try
                {
                    success = m_binReader.ReadBoolean();
                    if (success)
                    {
                        int intLength = m_binReader.ReadInt32();
                        drivers = new ActiveDriverInfo[intLength];
                        for (int intCount = 0; intCount < intLength; intCount++)
                        {
                            var driverInfo = new ActiveDriverInfo
                                                 {
                                                     DriverID = m_binReader.ReadInt32(),
                                                     DriverName = m_binReader.ReadString(),
                                                     DriverStatus = (ClientStatus)m_binReader.ReadInt32()
                                                 };
                            int numberOfPhones = m_binReader.ReadInt32();
                            driverInfo.DriverPhones = new Phone[numberOfPhones];

                            for (int j = 0; j < numberOfPhones; j++)
                            {
                                driverInfo.DriverPhones[j] = new Phone
                                                                 {
                                                                     Type = (PhoneType) m_binReader.ReadInt32(),
                                                                     Number = m_binReader.ReadString()
                                                                 };
                            }
                            driverInfo.GeoPoint = new LatLong(m_binReader.ReadDouble(), m_binReader.ReadDouble());

                            drivers[intCount] = driverInfo;
                        }
                    }
                    else
                    {
                        drivers = new ActiveDriverInfo[0];
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            drivers = new ActiveDriverInfo[0];
            success = false;
            return false;
        }

        /// <summary>
        /// A boolean registered flag, then an Int32 driver ID and Int32 permission flags. The
        /// fallback is NoGrants, so a failed parse grants nothing.
        /// </summary>
        public bool AnswerRegistration(out int driverID, out ClientPermissions driverPermission, out bool isRegistered)
        {
            if (m_isReceived)
            {
                try
                {
                    isRegistered = m_binReader.ReadBoolean();
                    driverID = m_binReader.ReadInt32();
                    driverPermission = (ClientPermissions)m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;

                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverID = -1;
            driverPermission = ClientPermissions.NoGrants;
            isRegistered = false;
            return false;
        }

        /// <summary>
        /// Four Int32 fields: registration result, driver ID, permissions, forbidden reason. Each
        /// is cast to its enum without a range check.
        /// </summary>
        public bool AnswerGetAuthentication(out int driverID, out ClientPermissions driverPermission, 
            out RegistrationResult registrationResult, out AuthenticationForbiddenReason authenticationForbiddenReason)
        {
            if (m_isReceived)
            {
                try
                {
                    registrationResult = (RegistrationResult)m_binReader.ReadInt32();
                    driverID = m_binReader.ReadInt32();
                    driverPermission = (ClientPermissions)m_binReader.ReadInt32();
                    authenticationForbiddenReason = (AuthenticationForbiddenReason)m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            driverID = -1;
            driverPermission = ClientPermissions.NoGrants;
            registrationResult = RegistrationResult.Failed;
            authenticationForbiddenReason = AuthenticationForbiddenReason.None;
            return false;
        }

        /// <summary>
        /// A success flag followed by a version string. The string is read even when the flag is
        /// false, so the sender must always include it.
        /// </summary>
        public bool AnswerAppVersion(out string appVersion, out bool success)
        {
            if (m_isReceived)
            {
                try
                {
                    success = m_binReader.ReadBoolean();
                    appVersion = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            appVersion = string.Empty;
            success = false;
            return false;
        }

        /// <summary>
        /// One formatted string holding the AppFileChangeInfo array; null on failure.
        /// </summary>
        public bool AnswerAppFileUpdates(out AppFileChangeInfo[] appChanges)
        {
            if (m_isReceived)
            {
                try
                {
                    string changesAsString = m_binReader.ReadString();
                    appChanges = (AppFileChangeInfo[])ObjectFormatter.Default.Unformat(changesAsString, typeof(AppFileChangeInfo[]));
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            appChanges = null;
            return false;
        }

        /// <summary>
        /// employeeInfo is created before the gate, so on failure the caller gets a non-null object
        /// that may hold the fields read before the error. Layout is the login, first name, second
        /// name and nickname strings, a boolean gender byte, an Int32 phone count, then for each
        /// phone a number string and a type name.
        /// </summary>
        public bool AnswerPersonalInfo(out EmployeeInfo employeeInfo)
        {
            employeeInfo = new EmployeeInfo();
            if (m_isReceived)
            {
                try
                {
                    employeeInfo.Login = m_binReader.ReadString();
                    employeeInfo.FirstName = m_binReader.ReadString();
                    employeeInfo.SecondName = m_binReader.ReadString();
                    employeeInfo.NickName = m_binReader.ReadString();
                    employeeInfo.Gender = m_binReader.ReadBoolean();
                    int phonesCount = m_binReader.ReadInt32();
                    Phone[] phones = new Phone[phonesCount];
                    for (int i = 0; i < phonesCount; i++)
                    {
                        phones[i] = new Phone();
                        phones[i].Number = m_binReader.ReadString();
                        // The phone type arrives as its enum name in text and is parsed
                        // case-insensitively by Enum.Parse. This differs from AnswerDriverInfo,
                        // where the type is an Int32 and comes before the number. An unknown name
                        // throws ArgumentException and fails the read.
                        phones[i].Type = (PhoneType)Enum.Parse(typeof(PhoneType), m_binReader.ReadString(), true);
                    }
                    employeeInfo.Phones = phones;

                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    // This catch closes the reader as well, as SetDriversCarProperties does.
                    m_binReader.Close();
                    m_isReceived = false;
                }
            }
            return false;
        }

        /// <summary>
        /// One Int32 answer code. AnswerRegisterDriver, AnswerChangePassword,
        /// AnswerSetDriversCarProperties and AnswerSetTariffSettings share this layout and the
        /// Failure fallback.
        /// </summary>
        public bool AnswerSetPersonalInfo(out DorlelioAnswer answer)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            answer = DorlelioAnswer.Failure;
            return false;
        }

        /// <summary>
        /// Same one-Int32 layout as AnswerSetPersonalInfo.
        /// </summary>
        public bool AnswerRegisterDriver(out DorlelioAnswer answer)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            answer = DorlelioAnswer.Failure;
            return false;
        }

        /// <summary>
        /// Same one-Int32 layout as AnswerSetPersonalInfo; Failure on error.
        /// </summary>
        public bool AnswerChangePassword(out DorlelioAnswer answer)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            answer = DorlelioAnswer.Failure;
            return false;
        }

        /// <summary>
        /// Same one-Int32 layout as AnswerSetPersonalInfo; Failure on error.
        /// </summary>
        public bool AnswerSetDriversCarProperties(out DorlelioAnswer answer)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            answer = DorlelioAnswer.Failure;
            return false;
        }

        /// <summary>
        /// An Int32 answer, an Int32 driver ID, and a driver name string. The ID and name are read
        /// whatever the answer code is, so the sender must always send all three.
        /// </summary>
        public bool AnswerAddDriverToDevice(out DorlelioAnswer answer, out int driverId, out string driverName)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    driverId = m_binReader.ReadInt32();
                    driverName = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            answer = DorlelioAnswer.Failure;
            driverId = -1;
            driverName = string.Empty;
            return false;
        }

        /// <summary>
        /// An Int32 answer, then an Int32 car ID; both are always present in the payload.
        /// </summary>
        public bool AnswerAddCarToDriver(out DorlelioAnswer answer, out int carId)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    carId = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            answer = DorlelioAnswer.Failure;
            carId = -1;
            return false;
        }

        #endregion

        #region Калькулятор тарифов
        /// <summary>
        /// The same single Int32 answer as the other answer-code readers.
        /// </summary>
        public bool AnswerSetTariffSettings(out DorlelioAnswer answer)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            answer = DorlelioAnswer.Failure;
            return false;
        }
        #endregion
        #endregion
        #region Чтение сообщений с отправкой ответа
        /// <summary>
        /// An Int32 order ID and one byte for the choice. Repeat is the fallback choice when the
        /// payload is unreadable.
        /// </summary>
        public bool OrderConfirmation(out int orderID, out OrderChoice choice)
        {
            if (m_isReceived)
            {
                try
                {
                    orderID = m_binReader.ReadInt32();
                    choice = (OrderChoice)m_binReader.ReadByte();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            orderID = -1;
            choice = OrderChoice.Repeat;
            return false;
        }

        /// <summary>
        /// An Int32 order ID and one result byte. The fallback result is Cancel, so check the
        /// return value before acting on it.
        /// </summary>
        public bool SendOrderResult(out int orderID, out OrderResult result)
        {
            if (m_isReceived)
            {
                try
                {
                    orderID = m_binReader.ReadInt32();
                    result = (OrderResult)m_binReader.ReadByte();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            orderID = -1;
            result = OrderResult.Cancel;
            return false;
        }

        /// <summary>
        /// A single Int32 order ID.
        /// </summary>
        public bool OrderCancelConfirmation(out int orderID)
        {
            if (m_isReceived)
            {
                try
                {
                    orderID = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            orderID = -1;
            return false;
        }

        /// <summary>
        /// One status byte and no order ID; Closed is the fallback.
        /// </summary>
        public bool OrderStatusChange(out OrderStatus status)
        {
            if (m_isReceived)
            {
                try
                {
                    status = (OrderStatus)m_binReader.ReadByte();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            status = OrderStatus.Closed;
            return false;
        }

        /// <summary>
        /// A single Int32 identifying the confirmed command.
        /// </summary>
        public bool CommandConfirmation(out int commandID)
        {
            if (m_isReceived)
            {
                try
                {
                    commandID = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            commandID = -1;
            return false;
        }

        /// <summary>
        /// One message string. Unlike most string outputs here, message is null rather than empty
        /// on failure.
        /// </summary>
        public bool SendGeneralCommand(out string message)
        {
            if (m_isReceived)
            {
                try
                {
                    message = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch
                {
                    m_isReceived = false;
                }
            }
            message = null;
            return false;
        }

        /// <summary>
        /// приходит обратно после AddPaymentBalanceToDriver
        /// </summary>
        public bool ReceiveBalanceCredit(out string balance, out string credit)
        {
            // Balance, then credit, both as text rather than numbers; any parsing is left to the
            // caller.
            if (m_isReceived)
            {
                try
                {
                    balance = m_binReader.ReadString();
                    credit = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            balance = string.Empty;
            credit = string.Empty;

            return false;
        }

        /// <summary>
        /// An Int32 count, then that many strings. A count of 0 gives an empty array and still
        /// returns true.
        /// </summary>
        public bool AnswerStringArray(out string[] array)
        {
            if (m_isReceived)
            {
                try
                {
                    int intLength = m_binReader.ReadInt32();
                    array = new string[intLength];
                    for (int intCount = 0; intCount < intLength; intCount++)
                    {
                        array[intCount] = m_binReader.ReadString();
                    }
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            array = new string[0];
            return false;
        }

        /// <summary>
        /// Запуск биржи заказов. Есои иждут запроса заказов с биржи - оведомляют.
        /// </summary>
        /// <param name="geoPoint"></param>
        /// <param name="radius">Радиус</param>
        /// <param name="ordersMaxCount">Максимальное количество заказов, указанное на телефоне</param>
        /// <param name="filterByWorkingDay">Фильтровать заказы по смене</param>
        /// <returns></returns>
        public bool GetBourseOrdersParams(out LatLong geoPoint, out double radius, out int ordersMaxCount, out bool filterByWorkingDay)
        {
            // Layout is two doubles for the position, a double radius, an Int32 maximum order
            // count, and a boolean working-day filter: 8+8+8+4+1 = 29 bytes in total. geoPoint is
            // null on failure.
            if (m_isReceived)
            {
                try
                {
                    geoPoint = new LatLong(m_binReader.ReadDouble(), m_binReader.ReadDouble());
                    radius = m_binReader.ReadDouble();
                    ordersMaxCount = m_binReader.ReadInt32();
                    filterByWorkingDay = m_binReader.ReadBoolean();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            geoPoint = null;
            radius = 0d;
            ordersMaxCount = 0;
            filterByWorkingDay = false;
            return false;
        }
            
        /// <summary>
        /// Two Int32 limits, orders first and auctions second; both are zero on failure.
        /// </summary>
        public bool GetAllBourseOrdersParams(out int ordersMaxCount, out int auctionsMaxCount)
        {
            if (m_isReceived)
            {
                try
                {
                    ordersMaxCount = m_binReader.ReadInt32();
                    auctionsMaxCount = m_binReader.ReadInt32();
                    
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            ordersMaxCount = 0;
            auctionsMaxCount = 0;
            return false;
        }
 
        /// <summary>
        /// Запрос на взятие заказа с биржи. Если мы ожидали - то отправим
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="filterByWorkingDay"></param>
        /// <returns></returns>
        public bool GetTakeBourceOrderParams(out int orderId, out bool filterByWorkingDay)
        {
            // An Int32 order ID, then a boolean filter byte.
            if (m_isReceived)
            {
                try
                {
                    orderId = m_binReader.ReadInt32();
                    filterByWorkingDay = m_binReader.ReadBoolean();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            orderId = -1;
            filterByWorkingDay = false;
            return false;
        }

        /// <summary>
        /// An Int32 auction ID, an Int32 unit, a 16-byte decimal offer from ReadDecimal, and an
        /// Int32 waiting time. All four are -1 on failure.
        /// </summary>
        public bool GetMakeAuctionOfferParams(out int auctionId, out int unit, out decimal offer, out int waitingTime)
        {
            if (m_isReceived)
            {
                try
                {
                    auctionId = m_binReader.ReadInt32();
                    unit = m_binReader.ReadInt32();
                    offer = m_binReader.ReadDecimal();
                    waitingTime = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            auctionId = -1;
            unit = -1;
            offer = -1;
            waitingTime = -1;
            return false;
        }

        /// <summary>
        /// A single Int32 order ID; GetRemoveOrderParams uses the identical layout.
        /// </summary>
        public bool ReceiveRemoveBourceOrder(out int orderId)
        {
            if (m_isReceived)
            {
                try
                {
                    orderId = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            orderId = -1;
            return false;
        }

        public bool GetRemoveOrderParams(out int orderId)
        {
            if (m_isReceived)
            {
                try
                {
                    orderId = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            orderId = -1;
            return false;
        }

        /// <summary>
        /// A 16-byte decimal radius, then an Int32 maximum count. A radius of -1 marks failure,
        /// while maxCount falls back to 0.
        /// </summary>
        public bool GetDriverParkingParams(out decimal radius, out int maxCount)
        {
            if (m_isReceived)
            {
                try
                {
                    radius = m_binReader.ReadDecimal();
                    maxCount = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            radius = -1;
            maxCount = 0;
            return false;
        }

        /// <summary>
        /// A single user name string.
        /// </summary>
        public bool GetRecoverDriverPassword(out string userName)
        {
            if (m_isReceived)
            {
                try
                {
                    userName = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            userName = string.Empty;
            return false;
        }

        /// <summary>
        /// Приложение отправило диспетчеру информацию о заказе
        /// </summary>
        /// <param name="addressInfo"></param>
        /// <returns></returns>
        public bool ReceiveOnOrderLocation(out AddressInfo addressInfo)
        {
            // Same field order as one entry of ReadAddresses but without a count: six strings and
            // two floats. addressInfo is null on failure.
            if (m_isReceived)
            {
                try
                {
                    addressInfo = new AddressInfo();
                    addressInfo.CountryName = m_binReader.ReadString();
                    addressInfo.CityName = m_binReader.ReadString();
                    addressInfo.StreetName = m_binReader.ReadString();
                    addressInfo.HouseNumber = m_binReader.ReadString();
                    addressInfo.PostalCode = m_binReader.ReadString();
                    addressInfo.ObjectName = m_binReader.ReadString();
                    addressInfo.GeoPoint.Latitude = m_binReader.ReadSingle();
                    addressInfo.GeoPoint.Longitude = m_binReader.ReadSingle();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            addressInfo = null;
            return false;
        }

        /// <summary>
        /// The parking marks come as one formatted string that is turned back into a GeoMark array.
        /// Failure gives an empty array, not null.
        /// </summary>
        public bool ReceiveDriverParkings(out GeoMark[] parkings)
        {
            if (m_isReceived)
            {
                try
                {
                    string parkingsAsString = m_binReader.ReadString();
                    parkings = (GeoMark[])ObjectFormatter.Default.Unformat(parkingsAsString, typeof(GeoMark[]));
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            parkings = new GeoMark[0];
            return false;
        }

        /// <summary>
        /// Uses the generic Unformat overload, so no explicit cast is needed. The tariff parameters
        /// arrive as one string.
        /// </summary>
        public bool ReceiveTaximeterTariff(out Mitevo.Drabetro.Tariffs2.RawTariffParameter[] tariff)
        {
            if (m_isReceived)
            {
                try
                {
                    string tariffAsString = m_binReader.ReadString();
                    tariff = ObjectFormatter.Default.Unformat<RawTariffParameter[]>(tariffAsString);
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            tariff = new RawTariffParameter[0];
            return false;
        }

        /// <summary>
        /// The special services arrive as one formatted string; failure gives an empty array.
        /// </summary>
        public bool ReceiveTaximeterSpecialServices(out Tariff2.SpecialService[] specialServiceses)
        {
            if (m_isReceived)
            {
                try
                {
                    string servicesAsString = m_binReader.ReadString();
                    specialServiceses = ObjectFormatter.Default.Unformat<Tariff2.SpecialService[]>(servicesAsString);
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            specialServiceses = new Tariff2.SpecialService[0];
            return false;
        }

        /// <summary>
        /// Null on failure, unlike the array-returning taximeter readers, which return empty
        /// arrays.
        /// </summary>
        public bool ReceiveTaximeterSpecialTravel(out Tariff2.TaximeterSpecialTravel taximeterSpecialTravel)
        {
            if (m_isReceived)
            {
                try
                {
                    string taximeterSpecialTravelAsString = m_binReader.ReadString();
                    taximeterSpecialTravel = ObjectFormatter.Default.Unformat<Tariff2.TaximeterSpecialTravel>(taximeterSpecialTravelAsString);
                    
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            taximeterSpecialTravel = null;
            return false;
        }

        /// <summary>
        /// District IDs mapped to names, carried as one formatted string. An empty dictionary is
        /// returned on failure.
        /// </summary>
        public bool GetDistrictsForTaximeter(out Dictionary<int, string> districtsDictionary)
        {
            if (m_isReceived)
            {
                try
                {
                    string districtsAsString = m_binReader.ReadString();
                    districtsDictionary = ObjectFormatter.Default.Unformat<Dictionary<int, string>>(districtsAsString);

                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            districtsDictionary = new Dictionary<int, string>();
            return false;
        }

        /// <summary>
        /// The Int32 base tariff ID is read before the formatted route string, and the route is an
        /// array of LatLong points. The ID is -1 and the route is empty on failure.
        /// </summary>
        public bool GetTaximeterSpecialTravel(out int basicTariffId, out LatLong[] route)
        {
            if (m_isReceived)
            {
                try
                {
                    basicTariffId = m_binReader.ReadInt32();
                    string routeAsString = m_binReader.ReadString();
                    route = ObjectFormatter.Default.Unformat<LatLong[]>(routeAsString);
                    
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            route = new LatLong[0];
            basicTariffId = -1;
            return false;
        }

        /// <summary>
        /// Geomark IDs as one formatted string holding an int array; empty on failure.
        /// </summary>
        public bool GetGeomarksIdsForTaximeter(out int[] geoMarksIds)
        {
            if (m_isReceived)
            {
                try
                {
                    string geomarksIdsAsString = m_binReader.ReadString();
                    geoMarksIds = ObjectFormatter.Default.Unformat<int[]>(geomarksIdsAsString);

                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            geoMarksIds = new int[0];
            return false;
        }

        /// <summary>
        /// Same as GetDistrictsForTaximeter, except the dictionary values are District objects
        /// instead of names.
        /// </summary>
        public bool AnsverGetDistrictsForTaximeter(out Dictionary<int,District> districtsDictionary)
        {
            if (m_isReceived)
            {
                try
                {
                    string districtsAsString = m_binReader.ReadString();
                    districtsDictionary = ObjectFormatter.Default.Unformat<Dictionary<int, District>>(districtsAsString);

                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            districtsDictionary = new Dictionary<int, District>();
            return false;
        }
        /// <summary>
        /// Transfer points as one formatted string; an empty array on failure.
        /// </summary>
        public bool AnsverTransferPointMarksForTaximeter(out TransferPoint[] transferPoints)
        {
            if (m_isReceived)
            {
                try
                {
                    string tpsAsString = m_binReader.ReadString();
                    transferPoints = ObjectFormatter.Default.Unformat<TransferPoint[]>(tpsAsString);

                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            transferPoints = new TransferPoint[0];
            return false;
        }
        #region Новые команды восстановления пароля и отвязки водителей
        /// <summary>
        /// Водитель хочет восстановить свой пароль. с кодом для защиты от роботов
        /// </summary>
        public bool ReceiveRecoveryPassword(out DorlelioAnswer answer)
        {
            // A single Int32 answer code, with Failure on error.
            if (m_isReceived)
            {
                try
                {
                    answer = (DorlelioAnswer)m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            answer = DorlelioAnswer.Failure;
            return false;
        }

        /// <summary>
        /// One boolean byte. On failure the output is false, which a valid message can also carry.
        /// </summary>
        public bool ReceiveRemoveDriverFromDevice(out bool answer)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = m_binReader.ReadBoolean();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            answer = false;
            return false;
        }
        #endregion

        /// <summary>
        /// One boolean byte. A false from failure looks the same as a false answer unless the
        /// return value is checked.
        /// </summary>
        public bool ReceiveSetOrderTaximeterInfo(out bool answer)
        {
            if (m_isReceived)
            {
                try
                {
                    answer = m_binReader.ReadBoolean();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            answer = false;
            return false;
        }

        /// <summary>
        /// Для приложения - напоминание о заказе. Принять или отменить
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public bool ReceiveOrderReminder(out int orderId)
        {
            // A single Int32 order ID, with -1 on failure.
            if (m_isReceived)
            {
                try
                {
                    orderId = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            orderId = -1;
            return false;
        }

        /// <summary>
        /// Получили ответ на напоминание о заказе. Принял да-нет да-нет
        /// </summary>
        /// <param name="accept"></param>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public bool ReceiveOrderReminderAnswer(out bool accept, out int orderId)
        {
            // The boolean accept flag comes before the Int32 order ID, the reverse of most order
            // messages here, which start with the ID.
            if (m_isReceived)
            {
                try
                {
                    accept = m_binReader.ReadBoolean();
                    orderId = m_binReader.ReadInt32();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            accept = false;
            orderId = -1;
            return false;
        }

        /// <summary>
        /// Отправить запрос на получение счета под сумму на qiwi. 
        /// </summary>
        /// <param name="phone">Телефон водителя - на счет которого бдут загружены деньги</param>
        /// <param name="amount">Сумма к оплате</param>
        public bool ReceiveIssueQiwiBill(out string phone, out decimal amount)
        {
            // A phone string followed by a 16-byte decimal amount; an amount of -1 marks failure.
            if (m_isReceived)
            {
                try
                {
                    phone = m_binReader.ReadString();
                    amount = m_binReader.ReadDecimal();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            phone = string.Empty;
            amount = -1;
            return false;
        }

        /// <summary>
        /// Диспетчерская пересылает результат Qiwi. Если положительно - то это ссылка под которой будет ждать оплаты телефон
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetIssueQiwiBillResult(out string result)
        {
            // One result string; empty on failure.
            if (m_isReceived)
            {
                try
                {
                    result = m_binReader.ReadString();
                    m_binReader.Close();
                    m_isReceived = false;
                    return true;
                }
                catch { m_isReceived = false; }
            }
            result = string.Empty;
            return false;
        }

        #endregion
    }
}
