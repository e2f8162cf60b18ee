/*
 * Builds the byte arrays that make up the TCP messages: each public method returns one message
 * made of a one-byte format flag followed by a Rijndael-encrypted body. Every builder follows the
 * same path: CreateByteStream stacks a BinaryWriter over an optional single-entry zip stream over
 * a CryptoStream over a MemoryStream; WriteClientInformation writes the common header (login flag,
 * command code, CommandNumber, then device ID or driver ID); the builder appends its own fields;
 * and CloseStream flushes and closes the stack so the last padded cipher block reaches the
 * MemoryStream. The result is copied out with ToArray only after that close. The constructor fixes
 * the key, the IV, the identity fields and the header form, and CommandNumber is the one setting
 * that can change between messages. Any failure gives an empty array instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using SyteZa.DORLELIO.Common;
using SyteZa.MiteVo.GeoUtils;
using SyteZa.MiteVo.Enums;
using SyteZa.MiteVo.DataStructures;
using SyteZa.MiteVo.Addresses;
using SyteZa.MiteVo.Tariffs2;
using SyteZa.ClientServer.Formatting;
using Mitevo.Update.IO;
using Mitevo.Drabetro.Tariffs2;

namespace SyteZa.DORLELIO.TCPCore
{
    public class SendCommand
    {
        /// <summary>
        /// Sender identity used by the header when m_login is true, written as a length-prefixed
        /// UTF-16 string. Both constructors store it, but in driver mode the header carries
        /// m_driverID instead, so this value then reaches the wire only if a builder writes it as
        /// an argument.
        /// </summary>
        readonly string m_strDeviceID;
        /// <summary>
        /// Driver identity written as a 4-byte int at the end of the header when m_login is false.
        /// The device-mode constructor sets it to -1, and no header in that mode contains it.
        /// </summary>
        readonly int m_driverID;
        /// <summary>
        /// Set by the driver-mode constructor and left empty by the device-mode one. Callers read
        /// it back through CarID.
        /// </summary>
        readonly string m_strCarID;
        /// <summary>
        /// Selects the header form and is also the header's first byte, so the receiver reads this
        /// bool before it knows whether a device ID string or a driver ID int closes the header.
        /// True comes only from the single-argument constructor and false only from the
        /// three-argument one; it never changes after construction.
        /// </summary>
        readonly bool m_login;
        /// <summary>
        /// RijndaelManaged with its defaults: 128-bit block, CBC mode and PKCS7 padding.
        /// CreateByteStream takes a fresh encryptor from it for every message, so each message is a
        /// complete ciphertext that can be decrypted without any message before it.
        /// </summary>
        private readonly SymmetricAlgorithm m_cryptoService;
        /// <summary>
        /// Sixteen bytes produced by StringToByte. The constructors assign this same array to both
        /// the key and the IV.
        /// </summary>
        private readonly byte[] m_secretKey;

        /// <summary>
        /// Device-mode constructor: headers carry the device ID string, the driver ID stays -1 and
        /// the car ID stays empty. CommandNumber starts at -1 and stays there until a caller sets
        /// it.
        /// </summary>
        public SendCommand(string strDeviceID)
        {
            m_strDeviceID = strDeviceID;
            m_driverID = -1;
            m_strCarID = string.Empty;
            m_login = true;
            CommandNumber = -1;

            // With the default 128-bit block, the IV has to be 16 bytes, and assigning the 16-byte
            // array as the key selects a 128-bit key. Both conditions hold because StringToByte
            // below is asked for 128 bits.
            m_cryptoService = new RijndaelManaged();
            // keySize 128 makes StringToByte return exactly 16 bytes. A shorter source string
            // still gives 16 bytes, with zeros after the copied characters.
            m_secretKey = StringToByte("<encryption-key>", 128);
            m_cryptoService.Key = m_secretKey;
            m_cryptoService.IV = m_secretKey;
        }

        /// <summary>
        /// Driver-mode constructor: headers built by this instance end with the driver ID int
        /// rather than the device ID string. The crypto setup matches the device-mode constructor
        /// exactly, so messages from either mode decrypt with the same key and IV.
        /// </summary>
        public SendCommand(string strDeviceID, int driverID, string strCarID)
        {
            m_strDeviceID = strDeviceID;
            m_driverID = driverID;
            m_strCarID = strCarID;
            m_login = false;
            // CommandNumber is not a parameter of either constructor. Until a caller assigns it,
            // every header built by the instance carries -1.
            CommandNumber = -1;

            m_cryptoService = new RijndaelManaged();
            m_secretKey = StringToByte("<encryption-key>", 128);
            m_cryptoService.Key = m_secretKey;
            m_cryptoService.IV = m_secretKey;
        }

        public string DeviceID { get { return m_strDeviceID; } }

        public int DriverID { get { return m_driverID; } }

        public string CarID { get { return m_strCarID; } }

        /// <summary>
        /// Copied into the header of every message built after it is assigned. Nothing in this
        /// class increments it, so two messages built without an assignment in between carry the
        /// same number.
        /// </summary>
        public int CommandNumber { get; set; }

        /// <summary>
        /// Перевод из строки в байтовый массив
        /// </summary>
        /// <param name="strData">Строка</param>
        /// <param name="keySize">Размер ключа</param>
        /// <returns>byte[]</returns>
        private static byte[] StringToByte(string strData, int keySize)
        {
            // Turns a string into a byte array of keySize/8 bytes, one byte per character,
            // starting at index 0. With keySize 128 the array has 16 slots. A 5-character string
            // such as "abcde" fills slots 0 to 4 and leaves slots 5 to 15 at zero, while a
            // 20-character string loses its last 4 characters.
            int iSize = keySize / 8;

            byte[] bKey = new byte[iSize];

            int i = strData.Length;

            // The copy length is clamped to the array size. Longer input is therefore truncated
            // instead of writing past the end of bKey.
            if (i > iSize)
            {
                i = iSize;
            }

            // Convert.ToByte on a char takes its UTF-16 code unit. Any character above 255 throws
            // OverflowException, and because nothing in StringToByte or the constructors catches
            // it, that exception leaves the constructor.
            for (int iLoop = 0; iLoop <= i - 1; iLoop++)
            {
                bKey[iLoop] = Convert.ToByte(strData[iLoop]);
            }

            return bKey;
        }

        /// <summary>
        /// Создание потока, куда записывается команда
        /// </summary>
        /// <param name="isCompress">Сжимать ли сообщение</param>
        /// <param name="ws">ws</param>
        /// <param name="cs">cs</param>
        /// <param name="zs">zs</param>
        /// <param name="binWriter">binWriter</param>
        /// <returns></returns>
        private bool CreateByteStream(bool isCompress, out Stream ws, out CryptoStream cs, out ZipOutputStream zs, out BinaryWriter binWriter)
        {
            // Создание потоков для шифрования
            ws = null;
            // All four outs are nulled first so they are definitely assigned even when the try
            // block fails part way. Callers only test the returned bool and return an empty array
            // on false.
            cs = null;
            zs = null;
            binWriter = null;

            // Format flag that becomes byte 0 of every message: 1 for a plain body, 2 for a zipped
            // body. It is written to ws before the CryptoStream is attached, so it stays in clear
            // text. A receiver can read it first to decide whether to unzip after decrypting.
            byte fileType = isCompress ? (byte)2 : (byte)1;

            // The stack is built from the inside out. ws collects the final bytes, cs encrypts
            // into ws, zs (when present) compresses into cs, and binWriter feeds whichever layer
            // is outermost. Every field a builder writes therefore goes through compression, then
            // encryption, and lands in ws after the flag byte.
            try
            {
                // создаем memory поток
                ws = new MemoryStream();

                // записываем в него, сжатый zip или нет flag
                ws.WriteByte(fileType);

                // объект CryptoStream создается мемори потоком которого будет впоследствие возвращено значение 
                cs = new CryptoStream(ws, m_cryptoService.CreateEncryptor(), CryptoStreamMode.Write);

                // A compressed body is a complete zip archive with one entry named "command",
                // built at the highest deflate level and then encrypted as a whole. A receiver has
                // to decrypt, open the archive and read that entry before it reaches the header
                // fields. A plain body puts the header fields directly into the cipher input.
                if (isCompress)
                {
                    // Создается поток, который будет перекодировать Zip в CryptoStream
                    zs = new ZipOutputStream(cs);

                    // Наивысший уровень
                    zs.SetLevel(ICSharpCode.SharpZipLib.Zip.Compression.Deflater.BEST_COMPRESSION);

                    // Записываем первый zip после файла
                    ZipEntry entry = new ZipEntry("command");

                    // Сразу помещаем в поток и готовимся к следующему
                    zs.PutNextEntry(entry);

                    // Создание бинарной записи
                    binWriter = new BinaryWriter(zs, Encoding.Unicode);
                }
                else
                {
                    // Создание бинарной записи
                    binWriter = new BinaryWriter(cs, Encoding.Unicode);
                }

                // On success the caller owns the whole stack and must pass it to CloseStream
                // before reading ws, because the final cipher block exists only after cs is
                // closed. Strings written through binWriter are UTF-16LE with a 7-bit-encoded
                // byte-count prefix: "ab" becomes one prefix byte of 4 followed by 4 bytes.
                return true;
            }
            catch
            {
                // Any exception while building the stack is reported as false, and the caller
                // turns that into an empty array.
                return false;
            }
        }

        /// <summary>
        /// Закрытие посоков и запись в них
        /// </summary>
        /// <param name="isCompress">Сжимать ли сообщение</param>
        /// <param name="ws">ws</param>
        /// <param name="cs">cs</param>
        /// <param name="zs">zs</param>
        /// <param name="binWriter">binWriter</param>
        /// <returns></returns>
        private static bool CloseStream(bool isCompress, Stream ws, CryptoStream cs, ZipOutputStream zs, BinaryWriter binWriter)
        {
            // Flushes from the outermost layer inward, then closes. The order matters: binWriter's
            // buffer has to reach zs, zs has to write its trailing zip records into cs while cs is
            // still open, and only closing cs emits the final PKCS7-padded block into ws. In the
            // plain case zs is null and both isCompress branches are skipped.
            try
            {
                // сбрасываем и закрываем BinaryWriter
                binWriter.Flush();

                // сбрасываем zip поток, в случае когда команда сжата
                if (isCompress)
                {
                    // Pushes any compressed data still buffered inside the zip stream down into cs
                    // before the archive is finished.
                    zs.Flush();
                    // Finish writes the entry trailer and the zip central directory into cs. It
                    // does not close cs, which still has to pad its last block and close.
                    zs.Finish();
                }

                // сбрасываем и закрываем cryptostream
                cs.Flush();

                // закрываем binarywriter
                binWriter.Close();

                // закрываем zip поток, в случае когда команда сжата
                if (isCompress)
                {
                    // закрываем zip поток
                    zs.Close();
                }

                // закрываем cryptostream
                cs.Close();

                // Closing binWriter also closes the stream it wraps. Closing cs performs its
                // final-block flush and closes ws. When this returns true ws is already closed,
                // but MemoryStream.ToArray still returns its contents, and every builder depends
                // on that when it calls ToArray next.
                return true;
            }
            catch
            {
                // Any exception during flushing or closing, including one from a null stream
                // argument, is reported as false. Builders map false to an empty array.
                return false;
            }
        }

        /// <summary>
        /// Запись клиентских дынных
        /// Определение пользователя либо водилой либо сотрудником
        /// </summary>
        /// <param name="cmd">Запись DorlelioCommand</param>
        /// <param name="binWriter">binWriter</param>
        private void WriteClientInformation(DorlelioCommand cmd, BinaryWriter binWriter)
        {
            // Определение пользователя либо водилой либо сотрудником
            binWriter.Write(m_login);

            // Название команды
            binWriter.Write((int)cmd);

            // Номер комманды
            binWriter.Write(CommandNumber);

            // ID USER
            if (m_login)
            {
                // Передаем ID устройства
                binWriter.Write(m_strDeviceID);
            }
            else
            {
                // Передаем driver ID
                binWriter.Write(m_driverID);
            }
        }

        /// <summary>
        /// Сообщение о получении авторизации
        /// </summary>
        /// <param name="cmd">Команда, которая верифецируется</param>
        /// <param name="answer">Результат авторизации</param>
        /// <returns>byte[]</returns>
        public byte[] LoginAnswer(DorlelioCommand cmd, DorlelioAnswer answer)
        {
            // Uncompressed reply to a login-type command. The header carries AnswerLogin as its
            // command code, then the command being answered follows as its own 4-byte int, then
            // the result as another. In driver mode that is 13 header bytes (1 + 4 + 4 + 4) plus
            // 8, so 21 bytes of plaintext, which PKCS7 pads to 32. The returned array is therefore
            // 33 bytes long.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    // An empty array is the only failure signal. A successful message is never
                    // shorter than 17 bytes, the flag plus at least one 16-byte cipher block, so a
                    // length check tells the two apart.
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerLogin, binWriter);

                // Название команды
                binWriter.Write((int)cmd);

                // Результат авторизации
                binWriter.Write((int)answer);

                // И закрываем потоки для записи
                if (!CloseStream(false, ws, cs, null, binWriter))
                {
                    // The literal false and null passed here agree with isCompress being false, so
                    // CloseStream never touches the zip stream.
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                // Exceptions from the header or payload writes also end here. Callers of this
                // method never receive an exception, only an empty array.
                return new byte[] { };
            }
        }

        /// <summary>
        /// Информация о логине оборудования (широкий смысл устройства)
        /// </summary>
        /// <param name="strDeviceID">ID устройства (номер телефона)</param>
        /// <param name="strOwner">ID владелеца устройства</param>
        /// <param name="strPlatform">Платформа устройства</param>
        /// <param name="strVersion">Версия клиента</param>
        /// <returns>byte[]</returns>
        public byte[] Login(string strDeviceID, string strOwner, string strPlatform, string strVersion)
        {
            // Login request with four strings after the header: device ID, owner, platform and
            // version, in that order. Write(string) throws on null, and the catch turns that into
            // an empty array, so every argument has to be a real string even when its value is
            // unknown. In device mode the device ID appears twice, once in the header and once as
            // the first payload field.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса на вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.Login, binWriter);
                // Добавление информации
                binWriter.Write(strDeviceID);
                binWriter.Write(strOwner);
                binWriter.Write(strPlatform);
                binWriter.Write(strVersion);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Регистрация устройства
        /// </summary>
        /// <param name="strDeviceID">ID устройства (номер телефона)</param>
        /// <param name="strOwner">ID владелеца устройства</param>
        /// <param name="strPlatform">Платформа устройства</param>
        /// <param name="strUser">Логин пользователя</param>
        /// <param name="strPassword">Пароль пользователя</param>
        /// <returns>byte[]</returns>
        public byte[] LoginRegistration(string strDeviceID, string strOwner, string strPlatform, string strUser, string strPassword)
        {
            // Unlike Login, this request is zipped before encryption, so its flag byte is 2. After
            // the header it writes device ID, owner, platform, user name and password. The
            // receiver reads the fields in exactly this written order, so adding a field anywhere
            // but the end shifts every field after it.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.LoginRegistration, binWriter);

                // Добавление информации
                binWriter.Write(strDeviceID);
                binWriter.Write(strOwner);
                binWriter.Write(strPlatform);
                binWriter.Write(strUser);
                binWriter.Write(strPassword);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Регистрация водителя (мобильное приложение)
        /// </summary>
        /// <param name="strUser">Логин пользователя</param>
        /// <param name="strPassword">Пароль пользователя</param>
        /// <returns>byte[]</returns>
        public byte[] DriverRegistration(string strUser, string strPassword)
        {
            // Plain request carrying the entered user name and password as two length-prefixed
            // strings after the header. With a 6-character user name and an 8-character password
            // the payload is 13 + 17 = 30 bytes, so in driver mode the plaintext is 43 bytes,
            // padded to 48, and the message is 49 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.DriverRegistration, binWriter);

                // Введенные логин и пароль
                binWriter.Write(strUser);
                binWriter.Write(strPassword);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Регистрация машины (мобильное приложение)
        /// </summary>
        /// <param name="driverID">ID водителя</param>
        /// <param name="strCarID">ID машины</param>
        /// <returns>byte[]</returns>
        public byte[] CarRegistration(int driverID, string strCarID)
        {
            // Writes a driver ID int and then the car ID string. The driverID argument is written
            // independently of m_driverID, so in driver mode the header and the payload can name
            // different drivers. The receiver takes the payload value as the one being registered.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.CarRegistration, binWriter);

                // Введенные id водителя и машины
                binWriter.Write(driverID);
                binWriter.Write(strCarID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на регистрацию водителя по номеру телефона
        /// </summary>
        /// <param name="phoneNumber">Номер телефона</param>
        /// <returns>byte[]</returns>
        public byte[] RegisterDriver(string phoneNumber)
        {
            // The payload is one string, the phone number. A 10-character number costs 1 prefix
            // byte plus 20 UTF-16 bytes, so with the 13-byte driver-mode header the plaintext is
            // 34 bytes, padded to 48, and the array is 49 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.RegisterDriver, binWriter);

                // Номер телефона
                binWriter.Write(phoneNumber);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Reply to a driver registration request: the header with AnswerRegisterDriver, then the
        /// answer enum cast to a 4-byte int. The cast sends the enum's numeric value, so
        /// renumbering DorlelioAnswer members changes what every receiver reads, even though the
        /// code here stays the same.
        /// </summary>
        public byte[] AnswerRegisterDriver(DorlelioAnswer answer)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerRegisterDriver, binWriter);

                // Ответ
                binWriter.Write((int)answer);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Добавление водителя к устройству
        /// </summary>
        /// <param name="strUser">Логин пользователя</param>
        /// <param name="strPassword">Пароль пользователя</param>
        /// <returns>byte[]</returns>
        public byte[] AddDriverToDevice(string strUser, string strPassword)
        {
            // Same payload layout as DriverRegistration: user name then password. Only the command
            // code in the header tells the two requests apart, so the receiver has to branch on
            // that code before it reads the two strings.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AddDriverToDevice, binWriter);

                // Введенные логин и пароль
                binWriter.Write(strUser);
                binWriter.Write(strPassword);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Добавление машины водителю
        /// </summary>
        /// <param name="driverId">ID водителя</param>
        /// <param name="strCarNumber">Номер машины</param>
        /// <returns>byte[]</returns>
        public byte[] AddCarToDriver(int driverId, string strCarNumber)
        {
            // Header, then the driver ID int, then the car number string. CarRegistration writes
            // the same two field types in the same order under a different command code.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AddCarToDriver, binWriter);

                // ID водителя и номер машины
                binWriter.Write(driverId);
                binWriter.Write(strCarNumber);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправка данных о добавлении водителя
        /// </summary>
        /// <param name="answer">Ответ</param>
        /// <param name="driverId">Добавленный id водителя</param>
        /// <param name="driverName">Имя водителя</param>
        /// <returns></returns>
        public byte[] AnswerAddDriverToDevice(DorlelioAnswer answer, int driverId, string driverName)
        {
            // Answer code, then the ID and name of the driver that was added. Fields are read by
            // position, so the string comes last as written here. A null driverName throws inside
            // Write, and the whole reply becomes an empty array rather than a reply with a missing
            // name.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerAddDriverToDevice, binWriter);

                // Запись ответа и id водилы
                binWriter.Write((int)answer);
                binWriter.Write(driverId);
                binWriter.Write(driverName);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о добавлении машины
        /// </summary>
        /// <param name="answer">Ответ</param>
        /// <param name="carId">Id машины</param>
        /// <returns>byte[]</returns>
        public byte[] AnswerAddCarToDriver(DorlelioAnswer answer, int carId)
        {
            // Answer code followed by the new car's ID, both 4-byte ints. In driver mode the
            // plaintext is 13 + 8 = 21 bytes, encrypted to 32, so the message is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerAddCarToDriver, binWriter);

                // Запись ответа и id машины
                binWriter.Write((int)answer);
                binWriter.Write(carId);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправка сообщения водителю
        /// </summary>
        /// <param name="driverID">Id водителя</param>
        /// <param name="messageID">Id сообщения</param>
        /// <param name="strMessage">Текст сообщения</param>
        /// <param name="voice">Голос</param>
        /// <returns>byte[]</returns>
        public byte[] SendMessage(int driverID, decimal messageID, string strMessage, byte[] voice)
        {
            // Zipped because it can carry a voice clip. After the header: target driver ID,
            // message ID as text, message text, clip length, then the raw clip bytes.
            // Write(byte[]) adds no length of its own, so the count written just before it is the
            // only way to find where the clip ends. A null voice throws at voice.Length and the
            // method returns an empty array. The decimal ID uses ToString, which follows the
            // current culture's decimal separator.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendMessage, binWriter);

                // Запись id водителя
                binWriter.Write(driverID);

                // Номер сообщения
                binWriter.Write(messageID.ToString());

                // Сообщение
                binWriter.Write(strMessage);

                // Размер голоса
                binWriter.Write(voice.Length);

                // Голос
                binWriter.Write(voice);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправка статуса сообщения
        /// </summary>
        /// <param name="messageID">Id сообщения</param>
        /// <param name="status">Статус:
        /// 0 - Нет соединения
        /// 1 - Посылается
        /// 2 - Отправлено
        /// 3 - Ошибка отправки
        /// 4 - Получено клиентом
        /// </param>
        /// <returns>byte[]</returns>
        public byte[] SendMessageStatus(decimal messageID, MessageStatus status)
        {
            // Message ID as text, then the status as a single byte. The byte cast keeps only the
            // low 8 bits of the MessageStatus value, so a value above 255 would arrive as a
            // different number.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendMessageStatus, binWriter);

                // Номер сообщения
                binWriter.Write(messageID.ToString());

                // Статус
                binWriter.Write((byte)status);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправка файла-сообщения водителю
        /// </summary>
        /// <param name="file">Файл</param>
        /// <returns>byte[]</returns>
        public byte[] SendFile(byte[] file)
        {
            // Zipped body: header, file length as an int, then the file bytes. The three-argument
            // Write sends the bytes with no prefix, so the explicit length is what lets the
            // receiver stop reading. A null file throws at file.Length and returns an empty array.
            // A zero-length file writes just the count 0.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendFile, binWriter);

                // Запись размера файла
                binWriter.Write(file.Length);

                // Запись файла
                binWriter.Write(file, 0, file.Length);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на удаление устройства
        /// </summary>
        /// <param name="deviceId">Id устройства</param>
        /// <param name="driverId">Id водителя (0 - удаление устройства для всех водителей, Inf - удаление всех устройств из базы)</param>
        /// <returns>byte[]</returns>
        public byte[] SendRemoveDriverFromDevice(string deviceId, int driverId)
        {
            // Zipped request carrying a device ID string and a driver ID int. The device ID is the
            // argument, not m_strDeviceID, so it can name a device other than the one identified
            // in a device-mode header.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendRemoveDriverFromDevice, binWriter);

                // Id устройства и Id водителя
                binWriter.Write(deviceId);
                binWriter.Write(driverId);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос информации о таксометре
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] SendGetTaximeterInfo()
        {
            // Header-only request that is still zipped. The encrypted body is a zip container
            // holding only the header fields, so its length depends mostly on the zip overhead,
            // not on the few header bytes inside it.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetTaximeterInfo, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос информации о басовом тарифе
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] SendGetTaximeterTariff()
        {
            // Header-only zipped request. AnswerGetTaximeterTariff builds its message under this
            // same SendGetTaximeterTariff code, with a formatted tariff string after the header.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetTaximeterTariff, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос информации о специальных услугах таксометра
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] SendGetTaximeterSpecialServices()
        {
            // Header-only zipped request. AnswerGetTaximeterSpecialServices reuses this same
            // command code for the message that carries the formatted services string.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetTaximeterSpecialServices, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос информации о специальной поездке
        /// </summary>
        /// <param name="basicTariffId">Id базового тарифа</param>
        /// <param name="route">Маршрут</param>
        /// <returns></returns>
        public byte[] SendGetTaximeterSpecialTravel(int basicTariffId, LatLong[] route)
        {
            // Writes the base tariff ID as an int, then the whole route as one string produced by
            // ObjectFormatter.Default.Format. The coordinates do not appear as separate binary
            // fields, so the receiver has to parse that text with a matching formatter.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetTaximeterSpecialTravel, binWriter);

                // Запись id базового тарифа
                binWriter.Write(basicTariffId);
                // маршрут
                var s = ObjectFormatter.Default.Format(route);
                // This string is the last field. Its 7-bit length prefix grows with the route,
                // taking one byte below 128 encoded bytes and two bytes from 128 up to 16383.
                binWriter.Write(s);

                // И закрываем потоки для записи
                return !CloseStream(isCompress, ws, cs, zs, binWriter) ? new byte[] { } : ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Sends the geo-mark ID array as one formatted string, passing false as the formatter's
        /// second argument. The final conditional does what the if-then-return pattern does
        /// elsewhere: ToArray runs only after CloseStream succeeds.
        /// </summary>
        public byte[] SendGeoMarksIdsForTaximeter(int[] geoMarksIds)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;
                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGeoMarksIdsForTaximeter, binWriter);
                // This code writes no count for the int array. Any count or separators are
                // whatever Format puts into the string.
                var ser = ObjectFormatter.Default.Format(geoMarksIds, false);
                binWriter.Write(ser);

                // И закрываем потоки для записи
                return CloseStream(isCompress, ws, cs, zs, binWriter) ? ((MemoryStream)ws).ToArray() : new byte[] { };
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос кеша районов для таксометра
        /// </summary>
        /// <param name="dictionary">Кэш</param>
        /// <returns></returns>
        public byte[] SendDistrictsForTaximeter(Dictionary<int, string> dictionary)
        {
            // Sends a district cache, an int-keyed dictionary of strings, as one formatted string
            // under SendGetDistrictsForTaximeter. AnswerGetDistrictsForTaximeter uses the same
            // code for a dictionary of District objects, so the receiver has to know which shape
            // to expect.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetDistrictsForTaximeter, binWriter);
                // кеш
                var ser = ObjectFormatter.Default.Format(dictionary, false);
                binWriter.Write(ser);

                // И закрываем потоки для записи
                return CloseStream(isCompress, ws, cs, zs, binWriter) ? ((MemoryStream)ws).ToArray() : new byte[] { };
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос ответа на напоминания о заказе
        /// </summary>
        /// <param name="accept">Подтвержденее / неподтверждение</param>
        /// <param name="orderId">Заказ</param>
        /// <returns></returns>
        public byte[] SendOrderReminderAnswer(bool accept, int orderId)
        {
            // Zipped body with one bool byte (1 to accept, 0 to decline) and then the order ID
            // int. GetPremilinaryOrderRemider writes under the same SendOnOrderReminderAnswer
            // code, but uncompressed and without the bool, so the two bodies differ in both flag
            // byte and payload.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendOnOrderReminderAnswer, binWriter);

                // Принятие / отклонение
                binWriter.Write(accept);

                // заказ
                binWriter.Write(orderId);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос отмены заказа
        /// </summary>
        /// <param name="orderID">Id заказа</param>
        /// <returns>byte[]</returns>
        public byte[] SendOrderCancellation(int orderID)
        {
            // Order ID only. In driver mode that is 13 + 4 = 17 bytes of plaintext, one past a
            // block boundary, so PKCS7 pads to 32 and the array is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.OrderCancellation, binWriter);

                // Запись id заказа
                binWriter.Write(orderID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Zipped request with a phone string and an amount. SendQiwiBillParams uses the same
        /// SendIssueQiwiBill code for a single result string, uncompressed.
        /// </summary>
        public byte[] SendIssueQiwiBill(string phone, decimal amount)
        {
            try
            {
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;
                bool isCompress = true;

                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                WriteClientInformation(DorlelioCommand.SendIssueQiwiBill, binWriter);

                binWriter.Write(phone);
                // BinaryWriter writes a decimal in its fixed 16-byte binary form, not as text. The
                // receiver reads it back with ReadDecimal, and the number is not affected by
                // culture.
                binWriter.Write(amount);

                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправление информации об координатах устройства
        /// </summary>
        /// <param name="latitude">Широта</param>
        /// <param name="longitude">Долгота</param>
        /// <param name="speed">Скорость</param>
        /// <param name="gps">Статус GPS</param>
        /// <param name="utcTime">Время</param>
        /// <returns>byte[]</returns>
        public byte[] SetGeoLocationData(float latitude, float longitude, float speed, byte gps, DateTime utcTime)
        {
            // Three 4-byte floats, one GPS byte and the time as an 8-byte tick count: 21 payload
            // bytes. With the 13-byte driver-mode header that makes 34 bytes of plaintext, padded
            // to 48, so the message is 49 bytes. Only Ticks is sent, so the receiver gets no
            // DateTimeKind with the value.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SetGeoLocationData, binWriter);

                // заносим широту
                binWriter.Write(latitude);

                // долготу
                binWriter.Write(longitude);

                // скорость
                binWriter.Write(speed);

                // Статус GPS
                binWriter.Write(gps);

                // Время
                binWriter.Write(utcTime.Ticks);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправление информации об доступности GPS устройства
        /// </summary>
        /// <param name="gps">Доступность GPS</param>
        /// <returns>byte[]</returns>
        public byte[] SetGPSStatus(byte gps)
        {
            // A single status byte after the header. In driver mode that is 13 + 1 = 14 bytes,
            // padded to 16, so the array is 17 bytes, the shortest size any successful message
            // here can have.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SetGPSStatus, binWriter);

                // Статус GPS 
                binWriter.Write(gps);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправление информации об статусе сотрудника-водителя
        /// </summary>
        /// <param name="status">Статус</param>
        /// <returns>byte[]</returns>
        public byte[] SetStatus(ClientStatus status)
        {
            // ClientStatus is cast to one byte, so only the low 8 bits of its value reach the
            // receiver. With the driver-mode header the message is 17 bytes, like SetGPSStatus.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SetStatus, binWriter);


                // Статус
                binWriter.Write((byte)status);



                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на установку назначения для заказа 
        /// </summary>
        /// <param name="orderID">Id заказа</param>
        /// <param name="districtId">ID района назначения</param>
        /// <returns>byte[]</returns>
        public byte[] SetOrderDestination(int orderID, int districtId)
        {
            // Order ID and district ID as two 4-byte ints, in that order. In driver mode the
            // plaintext is 21 bytes and the message 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SetOrderDestination, binWriter);

                // Запись id заказа
                binWriter.Write(orderID);

                // ID района назначения
                binWriter.Write(districtId);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос обновления персональных данных
        /// </summary>
        /// <param name="employeeInfo">Информаия</param>
        /// <returns>byte[]</returns>
        public byte[] SetPersonalInfo(EmployeeInfo employeeInfo)
        {
            // Plain body with the employee fields in a fixed order: login, first name, second
            // name, nickname, gender, then a phone count and that many number/type pairs. Every
            // string property has to be non-null, or Write throws and the whole message becomes an
            // empty array. A null employeeInfo fails the same way.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SetPersonalInfo, binWriter);

                #region Запись информации

                binWriter.Write(employeeInfo.Login);
                binWriter.Write(employeeInfo.FirstName);
                binWriter.Write(employeeInfo.SecondName);
                binWriter.Write(employeeInfo.NickName);
                // A null Gender is sent as the default value of its underlying type, so the
                // receiver cannot tell "not set" from that default.
                binWriter.Write(employeeInfo.Gender.GetValueOrDefault());
                // A null phone array is sent as a count of 0, which looks the same on the wire as
                // an empty array.
                if (employeeInfo.Phones != null)
                {
                    int len = employeeInfo.Phones.Length;
                    binWriter.Write(len);

                    for (int i = 0; i < len; i++)
                    {
                        binWriter.Write(employeeInfo.Phones[i].Number);
                        // The phone type goes as its ToString text, after the number.
                        // AnswerDriverInfo instead sends its phone Type cast to an int, before the
                        // number.
                        binWriter.Write(employeeInfo.Phones[i].Type.ToString());
                    }
                }
                else
                {
                    // This zero count keeps the layout fixed, so the receiver can always read an
                    // int here even when there are no phones.
                    binWriter.Write(0);
                }
                #endregion

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ об отправке данных
        /// </summary>
        /// <param name="answer">Ответ</param>
        public byte[] AnswerSetPersonalInfo(DorlelioAnswer answer)
        {
            // Answer code as a 4-byte int. In driver mode that is 17 bytes of plaintext, so PKCS7
            // adds a full extra block and the message is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerSetPersonalInfo, binWriter);

                // Ответ
                binWriter.Write((int)answer);

                // Закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос смены пароля от клиента
        /// </summary>
        /// <param name="oldPassword">Старый пароль</param>
        /// <param name="newPassword">Новый пароль</param>
        /// <returns>byte[]</returns>
        public byte[] ChangePassword(string oldPassword, string newPassword)
        {
            // Old password, then new password, as two length-prefixed strings. The receiver tells
            // them apart only by position, so swapping these two writes would swap their meaning
            // on the other side.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.ChangePassword, binWriter);

                // Пароли (старый и новый)
                binWriter.Write(oldPassword);
                binWriter.Write(newPassword);

                // Закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ на запрос о смене пароля
        /// </summary>
        /// <param name="answer">Ответ</param>
        /// <returns>byte[]</returns>
        public byte[] AnswerChangePassword(DorlelioAnswer answer)
        {
            // Answer enum as a 4-byte int after the AnswerChangePassword header. The size matches
            // the other single-answer replies: 33 bytes in driver mode.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerChangePassword, binWriter);

                // Ответ
                binWriter.Write((int)answer);

                // Закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Sends the properties as one caller-built string. This method neither inspects nor checks
        /// its content, and a null string produces an empty array.
        /// </summary>
        public byte[] SetDriversCarProperties(string newPropertiesString)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SetDriversCarProperties, binWriter);

                // Запись строки
                binWriter.Write(newPropertiesString);

                // Закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Answer code as a 4-byte int after the AnswerSetDriversCarProperties header.
        /// </summary>
        public byte[] AnswerSetDriversCarProperties(DorlelioAnswer answer)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских данных
                WriteClientInformation(DorlelioCommand.AnswerSetDriversCarProperties, binWriter);

                // ответ
                binWriter.Write((int)answer);

                // Закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о том, что сообщение получено
        /// </summary>
        /// <param name="messageID">Id сообщения</param>
        /// <param name="strMessage">Текст сообщения</param>
        /// <param name="voice">Звуковой файл с сообщением</param>
        /// <param name="strDescription">Описание</param>
        /// <param name="senderId">Отправитель</param>
        /// <param name="serverTime">Время сервера</param>
        /// <returns></returns>
        public byte[] ReceiveMessage(decimal messageID, string strMessage, byte[] voice, string strDescription, int senderId, DateTime serverTime)
        {
            // Delivery notice sent uncompressed even though it carries the voice clip. After the
            // header come the message ID text, message text, clip length, clip bytes, description,
            // sender ID and server time ticks. The explicit clip length is what lets the receiver
            // skip exactly that many bytes to reach the description. A null voice throws at
            // voice.Length and gives an empty array.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.MessageDelivered, binWriter);

                // Номер сообщения
                binWriter.Write(messageID.ToString());

                // Сообщение
                binWriter.Write(strMessage);

                // Размер голоса
                binWriter.Write(voice.Length);

                // Голос
                binWriter.Write(voice);

                // Описание
                binWriter.Write(strDescription);

                // Id отправителя
                binWriter.Write(senderId);

                // Время на сервере
                binWriter.Write(serverTime.Ticks);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о том, что файл получен
        /// </summary>
        /// <param name="strDirectory">Название директории</param>
        /// <param name="file">Файл</param>
        /// <param name="strDescription">Описание</param>
        /// <param name="serverTime">Время на сервере</param>
        /// <returns></returns>
        public byte[] ReceiveFile(string strDirectory, byte[] file, string strDescription, DateTime serverTime)
        {
            // Zipped: target directory name, file length, file bytes, description, then server
            // time ticks. The three-argument Write adds no prefix, so the int written before it is
            // the only boundary between the file bytes and the description string that follows.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.FileDelivered, binWriter);

                // Запись название папки, куда будет помещен файл
                binWriter.Write(strDirectory);

                // Запись размера файла
                binWriter.Write(file.Length);

                // Запись файла
                binWriter.Write(file, 0, file.Length);

                // Описание
                binWriter.Write(strDescription);

                // Время на сервере
                binWriter.Write(serverTime.Ticks);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о том, что строка доставлена
        /// </summary>
        /// <param name="stringID">ID номер строки</param>
        /// <param name="number">Номер, к кому применена строка</param>
        /// <param name="strSender">Отправитель</param>
        /// <param name="strDescription">Описание</param>
        /// <param name="serverTime">Время сервера</param>
        /// <returns></returns>
        public byte[] ReceiveIDString(int stringID, int number, string strSender, string strDescription, DateTime serverTime)
        {
            // Uncompressed: string ID int, number int, sender string, description string, and
            // server time as an 8-byte tick count. With empty strings the fixed part alone is 4 +
            // 4 + 1 + 1 + 8 = 18 bytes after the header.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.IDStringDelivered, binWriter);

                // ID номер строки
                binWriter.Write(stringID);

                // Номер, к кому примененена строка
                binWriter.Write(number);

                // Тот, кто отправил строку
                binWriter.Write(strSender);

                // Описание
                binWriter.Write(strDescription);

                // Время на сервере
                binWriter.Write(serverTime.Ticks);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос о получении списка водителей
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] GetDrivers()
        {
            // Header-only and uncompressed. In driver mode the 13 header bytes pad to 16, so the
            // request is 17 bytes. In device mode a 10-character device ID makes the header 9 + 21
            // = 30 bytes, padded to 32, so the request is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.Drivers, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос о получении списка районов
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] GetDistricts(LatLong geoPosition)
        {
            // Query position for the district list, uncompressed. AnswerGetDistricts builds the
            // matching counted reply.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.Districts, binWriter);

                // Latitude before longitude. Each value is written with the Write overload its
                // LatLong property type selects, so the field width follows that type.
                binWriter.Write(geoPosition.Latitude);
                binWriter.Write(geoPosition.Longitude);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос информации о водителе
        /// </summary>
        /// <param name="driverID">Id водителя</param>
        /// <returns>byte[]</returns>
        public byte[] GetDriverInfo(int driverID)
        {
            // Asks for one driver's details. The driverID argument is independent of the sender's
            // m_driverID in the header, and AnswerDriverInfo echoes it back as its second field.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.DriverInfo, binWriter);

                // Запись id водителя, чью информацию хотим получить
                binWriter.Write(driverID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос информации об автомобиле
        /// </summary>
        /// <param name="driverID">Id водителя</param>
        /// <returns>byte[]</returns>
        public byte[] GetCars(int driverID)
        {
            // Driver ID of the cars to list, as a 4-byte int. The reply builders AnswerCars and
            // SimpleAnswerCars use their own command codes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.Cars, binWriter);

                // Запись id водителя, чью информацию хотим получить
                binWriter.Write(driverID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос о получении списка активных водителей
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] GetActiveDrivers()
        {
            // Header-only request under ActiveDrivers. Its reply builder here,
            // AnswerActiveDrivers, writes under the separate AnswerActiveDrivers code.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.ActiveDrivers, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос о получении активных диспетчеров
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] GetActiveDispatchers()
        {
            // Header-only request under ActiveDispatchers. AnswerActiveDispatchers writes its
            // formatted list under this same code, so for these two messages only the string after
            // the header distinguishes the answer from the request.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.ActiveDispatchers, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ на запрос о восстановлении пароля водителя
        /// </summary>
        /// <param name="answer">Ответ</param>
        /// <returns>byte[]</returns>
        public byte[] AnswerRecoverPassword(DorlelioAnswer answer)
        {
            // Writes the answer under SendRecoveryDriverPassword, the same code
            // SendRecoveryDriverPassword uses for its request. Here the payload is a 4-byte answer
            // int; there it is a driver-name string.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских данных
                WriteClientInformation(DorlelioCommand.SendRecoveryDriverPassword, binWriter);

                // Запись ответа
                binWriter.Write((int)answer);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос о получении местоположения заказа
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] GetOnOrderLocation()
        {
            // Header-only request under OnOrderLocation. OrderLocationToBytes writes the address
            // reply under the same code.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.OnOrderLocation, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение данных о стоянках
        /// </summary>
        /// <param name="radius">Радиус поиска в километрах</param>
        /// <param name="maxCount">Максимальное число точек в ответе (0 - без ограничений)</param>
        /// <returns></returns>
        public byte[] GetDriverParkings(decimal radius, int maxCount)
        {
            // Radius as a 16-byte decimal, then the maximum count as an int. In driver mode that
            // is 13 + 16 + 4 = 33 bytes of plaintext, padded to 48, so the message is 49 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.DriverParkings, binWriter);

                // радиус и максимальное количество
                binWriter.Write(radius);
                binWriter.Write(maxCount);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос о регистрации устройства
        /// </summary>
        /// <param name="strDeviceID">ID устройства</param>
        /// <param name="driverID">ID водителя</param>
        /// <param name="strCarID">ID машины</param>
        /// <param name="templateDatabaseID">Номер файла БД</param>
        /// <returns>byte[]</returns>
        public byte[] GetRegistration(string strDeviceID, int driverID, string strCarID, int templateDatabaseID)
        {
            // Registration request: device ID, driver ID, car ID and template database number, in
            // that order. These arguments are written as given and are not compared with the
            // constructor's identity fields, so the header and payload can disagree.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.Registration, binWriter);

                // Добавление информации
                binWriter.Write(strDeviceID);
                binWriter.Write(driverID);
                binWriter.Write(strCarID);
                binWriter.Write(templateDatabaseID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос об аутентификации устройства
        /// </summary>
        /// <param name="strDeviceID">ID устройства</param>
        /// <param name="driverID">ID водителя</param>
        /// <param name="strCarID">ID машины</param>
        /// <returns>byte[]</returns>
        public byte[] GetAuthentication(string strDeviceID, int driverID, string strCarID)
        {
            // The same first three fields as GetRegistration, without the template number, under
            // the Authentication code. AnswerGetAuthentication builds the matching four-int reply.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.Authentication, binWriter);

                // Добавление информации
                binWriter.Write(strDeviceID);
                binWriter.Write(driverID);
                binWriter.Write(strCarID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос о получении файла
        /// </summary>
        /// <param name="strFileName">Полное имя файла</param>
        /// <returns>byte[]</returns>
        public byte[] GetFile(string strFileName)
        {
            // The full file name as one string. A 30-character name costs 61 bytes: a 1-byte
            // prefix holding 60, then 60 UTF-16 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.File, binWriter);

                // Запись полное имя файла
                binWriter.Write(strFileName);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение последней версии приложения
        /// </summary>
        /// <param name="strAppName">Имя приложения</param>
        /// <param name="strAppVersion">Версия приложения</param>
        /// <returns>byte[]</returns>
        public byte[] GetAppLatestVersion(string strAppName, string strAppVersion)
        {
            // Application name, then version string, under PostlinkLatestVersion. AnswerAppVersion
            // is the matching builder for the result.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.PostlinkLatestVersion, binWriter);

                // Запись имени приложения
                binWriter.Write(strAppName);

                // Запись версии приложения
                binWriter.Write(strAppVersion);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение файлов обновлений
        /// </summary>
        /// <param name="strAppName">Имя приложения</param>
        /// <param name="appFiles">Информация об имеющихся файлах приложения</param>
        /// <returns>byte[]</returns>
        public byte[] GetAppFilesUpdates(string strAppName, AppFileInfo[] appFiles)
        {
            // Sends the application name and the list of files already present, uncompressed. The
            // list goes as one formatted string, and an exception from Format ends in the catch
            // like any write failure.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AppFilesUpdate, binWriter);

                // Format runs before the name is written, but the wire order is still name then
                // list, because only the binWriter calls put bytes into the stream.
                string obj = ObjectFormatter.Default.Format(appFiles);
                // имя приложения и объект
                binWriter.Write(strAppName);
                binWriter.Write(obj);
                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение персональных данных
        /// </summary>
        /// <returns></returns>
        public byte[] GetPersonalInfo()
        {
            // Header-only request. AnswerGetPersonalInfo builds the reply in the same field layout
            // as SetPersonalInfo, but zipped.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.PersonalInfo, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение информации о наборе свойств и его свойствах
        /// </summary>
        /// <returns></returns>
        public byte[] GetPropertySets()
        {
            // Header-only request under GetPropertySets. It has no payload, so in driver mode the
            // whole message is 17 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.GetPropertySets, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение информации о дополнительных свойствах машин водителей
        /// </summary>
        /// <returns></returns>
        public byte[] GetDriversCarProperties()
        {
            // Header-only request under GetDriversCarProperties. SetDriversCarProperties is the
            // matching write with its single string.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.GetDriversCarProperties, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение автоматической авторизации клиента
        /// </summary>
        /// <returns></returns>
        public byte[] GetAutoAuthorizationClient()
        {
            // Header-only request under AutoAuthorizationClient. AnswerAutoAuthorizationClient
            // uses the same code and appends a driver ID, name and car number, so only the
            // presence of those fields separates the two.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AutoAuthorizationClient, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ на запрос об автоматической авторизации клиента
        /// </summary>
        /// <returns></returns>
        public byte[] AnswerAutoAuthorizationClient(int driverId, string driverName, string carNumber)
        {
            // Driver ID int, driver name string and car number string, in that order. A null name
            // or number throws and the reply becomes an empty array.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AutoAuthorizationClient, binWriter);

                // Запись данных
                binWriter.Write(driverId);
                binWriter.Write(driverName);
                binWriter.Write(carNumber);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение заказов из биржи
        /// </summary>
        public byte[] GetBourceOrders(LatLong geoData, double radius, int maxOrderCount, bool filterByWorkingDay)
        {
            // Query point, a radius written as an 8-byte double, the maximum order count as an int
            // and a one-byte working-day flag. The radius here is a double, whereas
            // GetDriverParkings sends its radius as a 16-byte decimal, so the two are read with
            // different calls.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.GetBourceOrders, binWriter);

                // Запись данных
                binWriter.Write(geoData.Latitude);
                binWriter.Write(geoData.Longitude);
                binWriter.Write(radius);
                binWriter.Write(maxOrderCount);
                binWriter.Write(filterByWorkingDay);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение заказов из биржи для карты
        /// </summary>
        public byte[] GetAllBourceOrders(int maxOrderCount, int maxAuctionCount)
        {
            // Two limits as 4-byte ints, orders first and auctions second. In driver mode that is
            // 13 + 8 = 21 bytes of plaintext, so the message is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.GetAllBourceOrders, binWriter);

                // Запись данных
                binWriter.Write(maxOrderCount);
                binWriter.Write(maxAuctionCount);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение заказа из биржи
        /// </summary>
        public byte[] GetTakeBourceOrder(int orderID, bool filterByWorkingDay)
        {
            // Order ID int followed by the working-day flag byte. In driver mode that makes 18
            // bytes of plaintext, padded to 32, so the message is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.GetTakeBourceOrder, binWriter);

                // Запись данных
                binWriter.Write(orderID);
                binWriter.Write(filterByWorkingDay);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Auction ID, unit, the offer as a 16-byte decimal and the waiting time, in fixed order.
        /// In driver mode the plaintext is 13 + 4 + 4 + 16 + 4 = 41 bytes, padded to 48, so the
        /// array is 49 bytes.
        /// </summary>
        public byte[] GetMakeAuctionOffer(int auctionID, int unit, decimal offer, int waitingTime)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.GetMakeAuctionOffer, binWriter);

                // Запись данных
                binWriter.Write(auctionID);
                binWriter.Write(unit);
                binWriter.Write(offer);
                binWriter.Write(waitingTime);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на удаление заказа из биржи
        /// </summary>
        /// <param name="orderID">Id удаляемого заказа</param>
        /// <returns>byte[]</returns>
        public byte[] SendRemoveOrder(int orderID)
        {
            // Order ID only, under SendRemoveOrder. AnswerRemoveBourceOrder carries the same
            // single int under its own code, but zipped.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendRemoveOrder, binWriter);

                // Запись данных
                binWriter.Write(orderID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о получении списка водителей
        /// </summary>
        /// <param name="driverID">ID водил</param>
        /// <param name="driverName">Русские имена водил</param>
        /// <param name="success">Удачность</param>
        public byte[] AnswerDrivers(int[] driverID, string[] driverName, bool success)
        {
            // Zipped. The success byte comes first, and when it is false nothing follows it, so
            // the receiver has to read the flag before deciding whether arrays come next.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerDrivers, binWriter);

                // Удачность
                binWriter.Write(success);

                // IDs and names go as two separate counted arrays. Their lengths are written
                // independently and nothing here checks that they match, so pairing by index holds
                // only if the caller kept them aligned. A null array with success true throws and
                // the result is an empty array.
                if (success)
                {
                    // Количество идентификаторов водителей
                    binWriter.Write(driverID.Length);

                    // Идентификаторы водителей
                    for (int i = 0; i < driverID.Length; i++)
                    {
                        binWriter.Write(driverID[i]);
                    }

                    // Количество имен водителей
                    binWriter.Write(driverName.Length);

                    // Имена водителей
                    for (int i = 0; i < driverName.Length; i++)
                    {
                        binWriter.Write(driverName[i]);
                    }
                }

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о получении списка районов
        /// </summary>
        /// <param name="districts">Районы</param>
        public byte[] AnswerGetDistricts(District[] districts)
        {
            // Uncompressed count followed by one ID/name pair per district.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerGetDistricts, binWriter);

                // A null districts array throws here and yields an empty array. An empty array
                // writes a count of 0 and nothing after it.
                binWriter.Write(districts.Length);

                foreach (var district in districts)
                {
                    binWriter.Write(district.Id);
                    // A district with a null Name throws, and the whole reply is lost, not just
                    // that entry.
                    binWriter.Write(district.Name);
                }

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о получении информации о пользователе
        /// </summary>
        /// <param name="driverID">ID водилы</param>
        /// <param name="info">Информация о водиле</param>
        /// <param name="success">Удачность</param>
        public byte[] AnswerDriverInfo(int driverID, ActiveDriverInfo info, bool success)
        {
            // Success flag, the requested driver ID, then the found driver's ID, name, status as
            // an int, a counted list of phones and the position. Every field is written whether
            // success is true or false, so info and its phone array must be non-null even for a
            // failed lookup, or the reply becomes an empty array.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerDriverInfo, binWriter);

                // Удачность
                binWriter.Write(success);

                // ID водилы, информацию которого запросили
                binWriter.Write(driverID);

                // ID водилы
                binWriter.Write(info.DriverID);

                // Имя и фамилия водилы
                binWriter.Write(info.DriverName);

                // Статус водилы
                binWriter.Write((int)(info.DriverStatus));

                // Номера телефонов водилы
                binWriter.Write(info.DriverPhones.Length);
                // Each phone is written type first, as an int, then the number. SetPersonalInfo
                // uses the opposite order and sends the type as text.
                for (int i = 0; i < info.DriverPhones.Length; i++)
                {
                    binWriter.Write((int)info.DriverPhones[i].Type);
                    binWriter.Write(info.DriverPhones[i].Number);
                }

                // The position comes last, after the variable-length phone list, so the receiver
                // reaches it only by reading every phone entry first.
                binWriter.Write(info.GeoPoint.Latitude);
                binWriter.Write(info.GeoPoint.Longitude);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о регистрации машин
        /// </summary>
        /// <param name="strCarID">ID машин</param>
        /// <param name="strCarModel">Модели машин</param>
        /// <param name="success">Удачность</param>
        public byte[] AnswerCars(string[] strCarID, string[] strCarModel, bool success)
        {
            // Zipped. As in AnswerDrivers, the arrays follow only when success is true, and each
            // of the two carries its own count, so the receiver reads IDs and models as separate
            // lists.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerCars, binWriter);

                // Удачность
                binWriter.Write(success);

                // Машины
                if (success)
                {
                    // Количество идентификаторов машин
                    binWriter.Write(strCarID.Length);

                    // Идентификаторы машин
                    for (int i = 0; i < strCarID.Length; i++)
                    {
                        binWriter.Write(strCarID[i]);
                    }

                    // Количество моделей машин
                    binWriter.Write(strCarModel.Length);

                    // Модели машин
                    for (int i = 0; i < strCarModel.Length; i++)
                    {
                        binWriter.Write(strCarModel[i]);
                    }
                }

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Zipped list of ID/number pairs with one count taken from CarsID, under
        /// AnswerSimpleGetCars. Unlike AnswerCars there is no success flag, so the count is the
        /// first field after the header.
        /// </summary>
        public byte[] SimpleAnswerCars(string[] CarsID, string[] carsNumber)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerSimpleGetCars, binWriter);

                // Машины
                binWriter.Write(CarsID.Length);

                // carsNumber is indexed within CarsID's bounds. If carsNumber is shorter,
                // IndexOutOfRangeException ends in the catch and an empty array; if it is longer,
                // its extra items are not sent. With 3 IDs and 2 numbers, for example, the loop
                // fails at i = 2.
                for (int i = 0; i < CarsID.Length; i++)
                {
                    binWriter.Write(CarsID[i]);
                    binWriter.Write(carsNumber[i]);
                }

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о получении активных водителей
        /// </summary>
        /// <param name="drivers">Информация о водилах</param>
        /// <param name="success">Удачность</param>
        public byte[] AnswerActiveDrivers(ActiveDriverInfo[] drivers, bool success)
        {
            // Zipped. After the success flag and the count, each driver is written in the same
            // layout AnswerDriverInfo uses for one driver (ID, name, status, phones, position),
            // without the requested-ID field.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerActiveDrivers, binWriter);

                // Удачность
                binWriter.Write(success);

                // Список водил
                if (success)
                {
                    // Кол-во
                    binWriter.Write(drivers.Length);

                    // Each record has variable length because of its phone list, so the receiver
                    // has to parse the entries strictly in sequence. A null entry or null phone
                    // array anywhere aborts the whole reply.
                    for (int j = 0; j < drivers.Length; j++)
                    {
                        // ID водилы
                        binWriter.Write(drivers[j].DriverID);

                        // Имя и фамилия водилы
                        binWriter.Write(drivers[j].DriverName);

                        // Статус водилы
                        binWriter.Write((int)(drivers[j].DriverStatus));

                        // Номера телефонов водилы
                        binWriter.Write(drivers[j].DriverPhones.Length);
                        for (int i = 0; i < drivers[j].DriverPhones.Length; i++)
                        {
                            binWriter.Write((int)drivers[j].DriverPhones[i].Type);
                            binWriter.Write(drivers[j].DriverPhones[i].Number);
                        }

                        binWriter.Write(drivers[j].GeoPoint.Latitude);
                        binWriter.Write(drivers[j].GeoPoint.Longitude);
                    }
                }

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ о получении активных диспетчеров
        /// </summary>
        /// <param name="dispatchers">Активные диспетчеры</param>
        public byte[] AnswerActiveDispatchers(ActiveManagerInfo[] dispatchers)
        {
            // Zipped. The whole dispatcher array is one formatted string, with true as the
            // formatter's second argument, where most taximeter answers pass false.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.ActiveDispatchers, binWriter);

                // The second argument is passed through as given; what it changes is decided
                // inside ObjectFormatter, so the receiver has to parse with the same setting.
                string obj = ObjectFormatter.Default.Format(dispatchers, true);
                //запись сериализованного объекта
                binWriter.Write(obj);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// The driver name as the only payload under SendRecoveryDriverPassword.
        /// AnswerRecoverPassword uses the same code for its int answer.
        /// </summary>
        public byte[] SendRecoveryDriverPassword(string driverName)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendRecoveryDriverPassword, binWriter);

                // Имя водителя
                binWriter.Write(driverName);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Zipped single success byte under SendRemoveDriverFromDevice, the same code as the
        /// removal request, which instead carries a device ID and a driver ID.
        /// </summary>
        public byte[] AnswerRemoveDriverFromDevice(bool success)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendRemoveDriverFromDevice, binWriter);

                // Ответ
                binWriter.Write(success);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Parkings as one formatted string, with true as the second argument, under the
        /// DriverParkings code. GetDriverParkings uses the same code with a decimal radius and an
        /// int limit as its body.
        /// </summary>
        public byte[] AnswerGetDriverParkings(GeoMark[] parkings)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.DriverParkings, binWriter);

                string obj = ObjectFormatter.Default.Format(parkings, true);
                //запись сериализованного объекта
                binWriter.Write(obj);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Tariff parameters as one zipped formatted string under SendGetTaximeterTariff, the code
        /// the header-only request also uses.
        /// </summary>
        public byte[] AnswerGetTaximeterTariff(RawTariffParameter[] tariff)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetTaximeterTariff, binWriter);

                var s = ObjectFormatter.Default.Format(tariff, false);
                binWriter.Write(s);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Special services as one zipped formatted string under SendGetTaximeterSpecialServices,
        /// the same code as the header-only request.
        /// </summary>
        public byte[] AnswerGetTaximeterSpecialServices(SpecialService[] specialServices)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetTaximeterSpecialServices, binWriter);

                var s = ObjectFormatter.Default.Format(specialServices, false);
                binWriter.Write(s);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// The special travel object as one zipped formatted string. It replies to
        /// SendGetTaximeterSpecialTravel and uses that same code, while the request carries a
        /// tariff ID int and a route string.
        /// </summary>
        public byte[] AnswerGetTaximeterSpecialTravel(TaximeterSpecialTravel specialTravel)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetTaximeterSpecialTravel, binWriter);

                // Специальная поездка
                var s = ObjectFormatter.Default.Format(specialTravel, false);
                binWriter.Write(s);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// A dictionary of District objects as one formatted string under
        /// SendGetDistrictsForTaximeter. SendDistrictsForTaximeter uses that code for an
        /// int-to-string dictionary, so the receiver has to expect the right shape.
        /// </summary>
        public byte[] AnswerGetDistrictsForTaximeter(Dictionary<int, District> districts)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGetDistrictsForTaximeter, binWriter);

                // Кэш
                var s = ObjectFormatter.Default.Format(districts, false);
                binWriter.Write(s);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Geo marks as one zipped formatted string under AnswerGetGeoMarksForTaximeter, with false
        /// as the formatter's second argument.
        /// </summary>
        public byte[] AnswerGetGeoMarksForTaximeter(GeoMark[] geoMarks)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerGetGeoMarksForTaximeter, binWriter);

                // Геометки
                var s = ObjectFormatter.Default.Format(geoMarks, false);
                binWriter.Write(s);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Transfer points as one zipped formatted string under SendGeoMarksIdsForTaximeter, the
        /// same code SendGeoMarksIdsForTaximeter uses for its ID array.
        /// </summary>
        public byte[] AnswerGetTransferPointsForTaximeter(TransferPoint[] transferPoints)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGeoMarksIdsForTaximeter, binWriter);

                // Точки пересадки
                var s = ObjectFormatter.Default.Format(transferPoints, false);
                binWriter.Write(s);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Zipped single result byte under AnswerSetOrderTaximeterInfo. Even this one-byte payload
        /// goes through the zip container.
        /// </summary>
        public byte[] AnswerSetOrderTaximeterInfo(bool result)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerSetOrderTaximeterInfo, binWriter);

                // Ответ
                binWriter.Write(result);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ об удачном регистрации устройства
        /// </summary>
        /// <param name="driverID">ID водилы</param>
        /// <param name="driverPermission">Права водилы</param>
        /// <param name="isRegistered">Зарегистрировано ли устройство</param>
        /// <returns>byte[]</returns>
        public byte[] AnswerRegistration(int driverID, ClientPermissions driverPermission, bool isRegistered)
        {
            // The registration flag is written before the driver ID, the reverse of the parameter
            // order, and the receiver reads in this written order. The permissions value goes as
            // an int cast, so all 32 bits of it are kept. In driver mode the plaintext is 13 + 1 +
            // 4 + 4 = 22 bytes, so the message is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerRegistration, binWriter);

                // Ответ
                binWriter.Write(isRegistered);

                // ID водилы
                binWriter.Write(driverID);

                // Права водилы
                binWriter.Write((int)driverPermission);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ об аутентификации устройства
        /// </summary>
        /// <param name="driverID">ID водилы</param>
        /// <param name="driverPermission">Права водилы</param>
        /// <param name="registrationResult">Флаг регистрации</param>
        /// <param name="authenticationForbiddenReason">Причина запрета аутентификации</param>
        /// <returns>byte[]</returns>
        public byte[] AnswerGetAuthentication(int driverID, ClientPermissions driverPermission, RegistrationResult registrationResult, AuthenticationForbiddenReason authenticationForbiddenReason)
        {
            // Four ints: registration result, driver ID, permissions and forbidden-reason code. In
            // driver mode that is 13 + 16 = 29 bytes of plaintext, padded to 32, so the message is
            // 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerAuthentication, binWriter);

                // Ответ
                binWriter.Write((int)registrationResult);

                // Код водилы
                binWriter.Write(driverID);

                // Права водилы
                binWriter.Write((int)driverPermission);

                // Причина запрета аутентификации
                binWriter.Write((int)authenticationForbiddenReason);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ об удачной проверки версии приложения
        /// </summary>
        /// <param name="appVersion">Версия</param>
        /// <param name="success">Удачность запроса</param>
        /// <returns>byte[]</returns>
        public byte[] AnswerAppVersion(string appVersion, bool success)
        {
            // Success byte, then the version string. The string is written even when success is
            // false, so appVersion must still be non-null.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerAppVersion, binWriter);

                // Результат
                binWriter.Write(success);

                // Версия
                binWriter.Write(appVersion);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ с обновленными файлами
        /// </summary>
        /// <param name="appChanges">Массив изменений файлов</param>
        /// <returns>byte[]</returns>
        public byte[] AnswerAppFilesUpdate(AppFileChangeInfo[] appChanges)
        {
            // Zipped. The whole change list is one formatted string, produced by Format without a
            // second argument, as in GetAppFilesUpdates.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда  сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerAppFilesUpdate, binWriter);

                string ser = ObjectFormatter.Default.Format(appChanges);
                binWriter.Write(ser);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в список байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ с персональными данными
        /// </summary>
        /// <param name="employeeInfo">Информация</param>
        /// <returns>byte[]</returns>
        public byte[] AnswerGetPersonalInfo(EmployeeInfo employeeInfo)
        {
            // Same field sequence as SetPersonalInfo, including the zero count for a null phone
            // array, but zipped and under AnswerGetPersonalInfo. A reader that handles both has to
            // stay in step with both writers.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerGetPersonalInfo, binWriter);

                #region Запись информации

                binWriter.Write(employeeInfo.Login);
                binWriter.Write(employeeInfo.FirstName);
                binWriter.Write(employeeInfo.SecondName);
                binWriter.Write(employeeInfo.NickName);
                 binWriter.Write(employeeInfo.Gender.GetValueOrDefault());
                // Null phones again become a count of 0, so the reader can always read an int
                // here.
                if (employeeInfo.Phones != null)
                {
                    int len = employeeInfo.Phones.Length;
                    binWriter.Write(len);

                    for (int i = 0; i < len; i++)
                    {
                        binWriter.Write(employeeInfo.Phones[i].Number);
                        binWriter.Write(employeeInfo.Phones[i].Type.ToString());
                    }
                }
                else
                {
                    binWriter.Write(0);
                }
                #endregion

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправка обязательного вопроса
        /// </summary>
        /// <param name="orderID">Код заказа</param>
        /// <param name="choice">Выбранный ответ</param>
        public byte[] OrderConfirmation(int orderID, OrderChoice choice)
        {
            // Order ID int, then the chosen OrderChoice cast to one byte. In driver mode that is
            // 13 + 5 = 18 bytes of plaintext, so the message is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;


                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.OrderConfirmation, binWriter);

                // Запись номер заказа
                binWriter.Write(orderID);

                // Запись выбор тип ответа
                binWriter.Write((byte)choice);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Сообщить серверу, завершен ли заказ для расчета времени заказа
        /// </summary>
        /// <param name="orderID">Id заказа</param>
        /// <param name="result">Результат заказа</param>
        /// <returns>byte[]</returns>
        public byte[] SendOrderResult(int orderID, OrderResult result)
        {
            // Order ID, then the OrderResult as a single byte. Only the low 8 bits of the enum
            // value survive the cast.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.OrderResult, binWriter);

                // Запись id заказа
                binWriter.Write(orderID);

                // Запись результат заказа
                binWriter.Write((byte)result);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Подтверждение отмены заказа
        /// </summary>
        /// <param name="orderID">Id заказа</param>
        /// <returns>byte[]</returns>
        public byte[] OrderCancelConfirmation(int orderID)
        {
            // Order ID only, under OrderCancelConfirmation. Same size as SendOrderCancellation: 33
            // bytes in driver mode.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.OrderCancelConfirmation, binWriter);

                // Запись данных
                binWriter.Write(orderID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на изменение статуса заказа в бирже
        /// </summary>
        /// <param name="status">Статус в байтовом представении</param>
        /// <returns></returns>
        public byte[] OrderStatusChange(OrderStatus status)
        {
            // Only the status byte follows the header; no order ID is written in this message. In
            // driver mode it is 17 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendOrderStatusChange, binWriter);

                // Запись статуса заказа
                binWriter.Write((byte)status);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        public byte[] AnswerRemoveBourceOrder(int orderId)
        {
            // Zipped order ID under AnswerRemoveBourceOrder. SendRemoveOrder sends the same int
            // uncompressed under its own code.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда сжата
                bool isCompress = true;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerRemoveBourceOrder, binWriter);

                // ID заказа, который надо удалить из БД
                binWriter.Write(orderId);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправка подтверждения о приеме комманды
        /// </summary>
        /// <param name="commandID">ID комманды</param>
        /// <returns>byte[]</returns>
        public byte[] CommandConfirmation(int commandID)
        {
            // commandID is written in addition to the header's CommandNumber, and the two are
            // independent values. In driver mode the plaintext is 17 bytes, which makes PKCS7 add
            // a full extra block, so the message is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.CommandConfirmation, binWriter);

                // Запись id комманды
                binWriter.Write(commandID);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение текущих настроек тарифа
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] GetTariffSettings()
        {
            // Header-only request under GetTariffSettings. AnswerSetTariffSettings is the reply
            // builder for the matching set request.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.GetTariffSettings, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ответ на запрос на установку текущих настроек тарифа
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] AnswerSetTariffSettings(DorlelioAnswer answer)
        {
            // Answer code as a 4-byte int after the AnswerSetTariffSettings header.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerSetTariffSettings, binWriter);

                // Ответ
                binWriter.Write((int)answer);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Отправка стоимости заказа
        /// </summary>
        /// <param name="cost">Стоимость заказа</param>
        /// <returns>byte[]</returns>
        public byte[] SendOrderCost(decimal cost)
        {
            // The cost as a 16-byte decimal. In driver mode that is 13 + 16 = 29 bytes of
            // plaintext, so the message is 33 bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendOrderCost, binWriter);

                // Стоимость
                binWriter.Write(cost);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на получение пуш уведомления
        /// </summary>
        /// <param name="message">Текст</param>
        /// <returns>byte[]</returns>
        public byte[] SendGeneralCommand(string message)
        {
            // One text string after the header. Its length drives the message size: each character
            // adds 2 bytes plus the length prefix.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendGeneralCommand, binWriter);

                // Текст
                binWriter.Write(message);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запись информации о адресе в массив
        /// </summary>
        /// <param name="addressInfo">Информация об адресе</param>
        /// <returns>Byte[]</returns>
        public byte[] SerialiseAddressInfo(AddressInfo addressInfo)
        {
            // Six address strings with no coordinates. Unlike AddresesListToBytes, these fields
            // are not null-coalesced, so any null field throws and the method returns an empty
            // array.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.InputAddressInfo, binWriter);

                binWriter.Write(addressInfo.CountryName);
                binWriter.Write(addressInfo.CityName);
                binWriter.Write(addressInfo.StreetName);
                binWriter.Write(addressInfo.HouseNumber);
                binWriter.Write(addressInfo.PostalCode);
                binWriter.Write(addressInfo.ObjectName);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Counted list of addresses, each written as six strings and then latitude and longitude
        /// as 4-byte floats.
        /// </summary>
        public byte[] AddresesListToBytes(AddressInfo[] foundedAddreses)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendAddressesList, binWriter);

                binWriter.Write(foundedAddreses.Length);
                foreach (var addressInfo in foundedAddreses)
                {
                    // Null parts become empty strings, so one missing part does not make the whole
                    // list fail. A null entry in the array still throws and gives an empty array.
                    binWriter.Write(addressInfo.CountryName ?? String.Empty);
                    binWriter.Write(addressInfo.CityName ?? String.Empty);
                    binWriter.Write(addressInfo.StreetName ?? String.Empty);
                    binWriter.Write(addressInfo.HouseNumber ?? String.Empty);
                    binWriter.Write(addressInfo.PostalCode ?? String.Empty);
                    binWriter.Write(addressInfo.ObjectName ?? String.Empty);
                    // The float cast fixes each coordinate at 4 bytes, about seven significant
                    // digits, whatever the GeoPoint property type is.
                    binWriter.Write((float)addressInfo.GeoPoint.Latitude);
                    binWriter.Write((float)addressInfo.GeoPoint.Longitude);
                }

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// One address in the same per-entry layout as AddresesListToBytes, without a count, under
        /// OnOrderLocation. The null parts are replaced the same way.
        /// </summary>
        public byte[] OrderLocationToBytes(AddressInfo address)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда не сжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.OnOrderLocation, binWriter);
                binWriter.Write(address.CountryName ?? String.Empty);
                binWriter.Write(address.CityName ?? String.Empty);
                binWriter.Write(address.StreetName ?? String.Empty);
                binWriter.Write(address.HouseNumber ?? String.Empty);
                binWriter.Write(address.PostalCode ?? String.Empty);
                binWriter.Write(address.ObjectName ?? String.Empty);
                binWriter.Write((float)address.GeoPoint.Latitude);
                binWriter.Write((float)address.GeoPoint.Longitude);
                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Reply under AnswerReadGroupInfo. Whether it carries two flag bytes or none depends on
        /// withoutparams.
        /// </summary>
        public byte[] ReadGroupInfoToBytes(bool withoutparams, bool allowWorkWithoutGPS, bool allowChangeFare)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerReadGroupInfo, binWriter);

                // When withoutparams is true the message is header-only. When it is false two bool
                // bytes follow, the GPS permission first, so in driver mode the plaintext is 15
                // bytes and the message 17.
                if (!withoutparams)
                {
                    binWriter.Write(allowWorkWithoutGPS);
                    binWriter.Write(allowChangeFare);
                }

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// One bool byte under AnswerGetUseTaximeterParams. In driver mode the message is 17 bytes.
        /// </summary>
        public byte[] SendUseTaximeterParams(bool useTaximeter)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerGetUseTaximeterParams, binWriter);

                binWriter.Write(useTaximeter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Header-only, under the same AnswerGetUseTaximeterParams code that SendUseTaximeterParams
        /// uses with a bool after it. The receiver can tell them apart only by whether that byte is
        /// present.
        /// </summary>
        public byte[] GetUseTaximeterParams()
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.AnswerGetUseTaximeterParams, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Order ID under SendOnOrderReminderAnswer, uncompressed. SendOrderReminderAnswer uses the
        /// same code zipped, with an extra bool before the ID.
        /// </summary>
        public byte[] GetPremilinaryOrderRemider(int orderId)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendOnOrderReminderAnswer, binWriter);

                // заказ
                binWriter.Write(orderId);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Пустая комманда
        /// </summary>
        /// <returns>Byte[]</returns>
        public byte[] EmptyCommandToBytes(DorlelioCommand command)
        {
            // Header-only message for whatever command code the caller passes. The fixed-code
            // header-only builders in this class produce the same shape.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(command, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Запрос на удаление машины водителя
        /// </summary>
        /// <param name="carId">ID машины</param>
        /// <returns></returns>
        public byte[] SendDelDriverCarToBytes(int carId)
        {
            // Car ID as a 4-byte int under SendDelDriverCar. In driver mode the message is 33
            // bytes.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.SendDelDriverCar, binWriter);

                // id машины
                binWriter.Write(carId);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Ping с ответом
        /// </summary>
        /// <returns></returns>
        public byte[] PingWithAnswerToBytes()
        {
            // Header-only ping under PingWithAnswer. In driver mode it is 17 bytes, the smallest
            // message this class produces.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.PingWithAnswer, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        public byte[] BalanceInfoToBytes(string balance, string credit)
        {
            // Balance and credit as strings already formatted by the caller, balance first.
            // Neither value is parsed or checked here.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.BalanceInfo, binWriter);

                // Запись баланса
                binWriter.Write(balance);

                // Запись кредита
                binWriter.Write(credit);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        public byte[] BalanceCreditRequest()
        {
            // Header-only request under BalanceCreditRequest. BalanceInfoToBytes builds the
            // message carrying the two values.
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand.BalanceCreditRequest, binWriter);

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Generic counted string list under a command code the caller chooses. The parameter named
        /// DorlelioCommand hides the enum type of the same name, so inside this method that name
        /// refers to the argument.
        /// </summary>
        public byte[] StringArrayToBytes(DorlelioCommand DorlelioCommand, string[] array)
        {
            try
            {
                // создание потоков для перекодирования
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;

                // команда несжата
                bool isCompress = false;

                // Создание потоков для шифрования запроса ответа на обязательный вопрос
                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                // Запись клиентских дынных
                WriteClientInformation(DorlelioCommand, binWriter);

                // массив
                binWriter.Write(array.Length);

                // A null element throws and the whole message is lost. An empty array writes only
                // the count 0.
                foreach (var text in array)
                {
                    binWriter.Write(text);
                }

                // И закрываем потоки для записи
                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                // Заворачиваем стрим в последовательность байтов и отправляем
                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Uncompressed result string under SendIssueQiwiBill, the code SendIssueQiwiBill uses
        /// zipped for its phone and amount. The flag byte (1 here, 2 there) and the payload both
        /// differ.
        /// </summary>
        public byte[] SendQiwiBillParams(string result)
        {
            try
            {
                Stream ws;
                CryptoStream cs;
                ZipOutputStream zs;
                BinaryWriter binWriter;
                bool isCompress = false;

                if (!CreateByteStream(isCompress, out ws, out cs, out zs, out binWriter))
                {
                    return new byte[] { };
                }

                WriteClientInformation(DorlelioCommand.SendIssueQiwiBill, binWriter);

                binWriter.Write(result);

                if (!CloseStream(isCompress, ws, cs, zs, binWriter))
                {
                    return new byte[] { };
                }

                return ((MemoryStream)ws).ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }
    }
}
