/*
 * Converts objects to and from XML and binary form. The XML side runs XmlSerializer over UTF-8
 * memory streams, strings, files or an XmlDocument. Most XML readers turn any failure into a plain
 * Exception whose message is a fixed prefix followed by the error and inner-error messages. The
 * generic file methods instead log and return false or default. The binary file and Base64 readers
 * use BinaryFormatter, log errors through LogHelper and return null instead of throwing.
 * ConversionBinder resolves types for the generic binary file reader, which sets it up with the
 * requested type.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// xml序列化助手
    /// </summary>
    public class SerializationUtility
    {
        #region 字符转换utf8

        /// <summary>
        /// Converts a UTF8 byte array to a string
        /// </summary>
        /// <param name="characters">UTF8 byte array</param>
        /// <returns>Decoded string</returns>
        private static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Converts a string to UTF8 format to overcome differences in multi-language nodes when serializing/deserializing
        /// </summary>
        /// <param name="pXmlString">String to be converted to UTF8</param>
        /// <returns>UTF8 byte array</returns>
        private static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }

        #endregion

        #region Xml序列化/反序列化

        /// <summary>
        /// 序列化为string
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Serialization(object data)
        {
            // data must not be null, since GetType on null throws NullReferenceException. The
            // serializer is built from the runtime type, so a derived instance is written with its
            // own members and root element.
            Type t = data.GetType();
            XmlSerializer x = new XmlSerializer(t);

            MemoryStream stream = new MemoryStream();

            // The writer encodes output as UTF-8, which matches the decoding done by
            // UTF8ByteArrayToString.
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);

            x.Serialize(writer, data);
            // BaseStream is the same memory stream passed to the writer, so after this assignment
            // the variable still points at the serialized bytes.
            stream = (MemoryStream)writer.BaseStream;
            // ToArray copies every written byte whatever the current position is, so no rewind is
            // needed before decoding.
            string result = UTF8ByteArrayToString(stream.ToArray());
            stream.Position = 0;
            writer.Close();
            stream.Close();
            stream.Dispose();
            return result;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <returns></returns>
        public static Object DeserializationEx(Type type, string serializeText)
        {
            StringBuilder sb = new StringBuilder();
            // The text is re-encoded as UTF-8 bytes so the serializer reads from a byte stream,
            // the same encoding the Serialization methods produce.
            byte[] stream = StringToUTF8ByteArray(serializeText);
            MemoryStream mStream = new MemoryStream(stream);
            XmlSerializer x = new XmlSerializer(type);
            object xmlInstance = null;
            try
            {
                // XmlSerializer reports parse errors as InvalidOperationException, whose inner
                // exception usually holds the detail; both messages are joined below.
                xmlInstance = x.Deserialize(mStream);
            }
            catch (Exception ex)
            {
                string message = "";
                message = ex.Message;
                if (ex.InnerException!=null)
                {
                    message +=ex.InnerException.Message;
                }
                // The new exception carries the prefix plus the outer and inner messages joined
                // with no separator; the caught exception itself is not passed on as an inner
                // exception.
                throw new Exception("该数据不符合规范！"+message);
            }
            mStream.Close(); 
            mStream.Dispose();
            return xmlInstance;
        }

        /// <summary>
        /// 序列化为string
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Serialization(object data, XmlSerializerNamespaces seriNamespaces)
        {
            Type t = data.GetType();
            XmlSerializer x = new XmlSerializer(t);

            MemoryStream stream = new MemoryStream();

            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);

            // Same steps as Serialization(object), except that the namespace declarations written
            // come from seriNamespaces instead of the serializer's defaults.
            x.Serialize(writer, data, seriNamespaces);
            stream = (MemoryStream)writer.BaseStream;
            string result = UTF8ByteArrayToString(stream.ToArray());
            stream.Position = 0;
            writer.Close();
            stream.Close();
            stream.Dispose();
            return result;
        }

        /// <summary>
        /// 序列化为XmlDocument
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static XmlDocument SerializationXmlDoc(object data)
        {
            // Produces the same XML as Serialization(object), but loads it into an XmlDocument
            // instead of decoding it to a string.
            Type t = data.GetType();
            XmlSerializer x = new XmlSerializer(t);

            MemoryStream stream = new MemoryStream();

            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);

            x.Serialize(writer, data);
            stream = (MemoryStream)writer.BaseStream;
            // Rewinding is required because serializing leaves the position at the end, and
            // XmlDocument.Load reads from the current position.
            stream.Position = 0;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(stream);

            writer.Close();
            stream.Close();
            stream.Dispose();

            return xmlDoc;
        }

        /// <summary>
        /// 序列化为XmlDocument
        /// </summary>
        /// <returns></returns>
        public static XmlDocument SerializationXmlDoc(Type type, string metaFile)
        {
            Object analysisProject = null;
            XmlSerializer x = new XmlSerializer(type);
            // FileShare.ReadWrite lets other processes keep the file open for reading or writing
            // while it is read here.
            using (System.IO.Stream stream = new FileStream(metaFile,
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Unlike the other readers, errors from opening or deserializing the file
                // propagate unchanged to the caller.
                analysisProject = x.Deserialize(stream);
            }
            // When the file's content deserializes to null, the method returns null without
            // serializing again.
            if (analysisProject==null)
            {
                return null;
            }
            MemoryStream s = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(s, Encoding.UTF8);

            // Serializing the object again, rather than loading the file directly, gives XML in
            // the form the serializer writes for this type; file content that the type does not
            // map is not carried over.
            x.Serialize(writer, analysisProject);
            s = (MemoryStream)writer.BaseStream;
            s.Position = 0;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(s);

            writer.Close();
            s.Close();
            s.Dispose();
            return xmlDoc;
        }
        /// <summary>
        /// 序列化为XmlDocument
        /// </summary>
        /// <param name="data"></param>
        /// <param name="seriNamespaces">去除序列化中的命名空间</param>
        /// <returns></returns>
        public static XmlDocument SerializationXmlDoc(object data, XmlSerializerNamespaces seriNamespaces)
        {
            Type t = data.GetType();
            XmlSerializer x = new XmlSerializer(t);

            MemoryStream stream = new MemoryStream();

            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);

            x.Serialize(writer, data, seriNamespaces);
            stream = (MemoryStream)writer.BaseStream;
            stream.Position = 0;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(stream);

            writer.Close();
            stream.Close();
            stream.Dispose();

            return xmlDoc;
        }
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="serializeText"></param>
        /// <returns></returns>
        public static Object Deserialization(Type type, string serializeText)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            // Text that does not begin exactly with "<?xml", including text with leading
            // whitespace, gets a declaration line in front; for example "<A/>" becomes the
            // declaration, a line break, then "<A/>".
            if (!serializeText.StartsWith("<?xml"))
            {
                sw.WriteLine("<?xml version='1.0' encoding='utf-8'?>");
            }
            sw.WriteLine(serializeText);
            StringReader sr = new StringReader(sb.ToString());

            XmlSerializer x = new XmlSerializer(type);
            object xmlInstance = null;
            try
            {
                // Because the input is read through a StringReader, the encoding named in the
                // declaration does not change how the characters are read.
                xmlInstance = x.Deserialize(sr);
            }
            catch (Exception ex)
            {
                string message = "";
                message = ex.Message;
                if (ex.InnerException!=null)
                {
                    message +=ex.InnerException.Message;
                }
                throw new Exception("该数据不符合规范！"+message);
            }
            return xmlInstance;
        }

        /// <summary>
        /// xml反序列化
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Object DeserializeFile(Type type, string xmlFile)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            // Opened read-only with FileShare.ReadWrite; the finally block closes it whether
            // deserialization succeeds or throws.
            System.IO.Stream steam = new FileStream(xmlFile,
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            object target = null;
            try
            {
                target = xmlSerializer.Deserialize(steam);
            }
            catch (Exception ex)
            {
                string message = "";
                message = ex.Message;
                if (ex.InnerException != null)
                {
                    message += ex.InnerException.Message;
                }
                throw new Exception("该数据不符合规范！" + message);
            }
            finally
            {
                steam.Close();
                steam.Dispose();
            }
            return target;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static Object Deserialize(Type type, Stream stream)
        {
            object target = null;
            // A null stream returns null without building a serializer. Reading starts at the
            // stream's current position, and the stream is left open for the caller to close.
            if (stream!=null)
            {
                try
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(type);
                    target = xmlSerializer.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    string message = "";
                    message = ex.Message;
                    if (ex.InnerException!=null)
                    {
                        message += ex.InnerException.Message;
                    }
                    throw new Exception("该数据不符合规范！" + message);
                }
            }

            return target;
        }

        /// <summary>
        /// xml反序列化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        public static Object Deserialize(Type type, XmlDocument xmlDoc)
        {
            MemoryStream ms = new MemoryStream();
            xmlDoc.Save(ms);
            // Save leaves the stream at its end, so the position must be reset before reading;
            // errors are wrapped by Deserialize(Type, Stream).
            ms.Position = 0;
            object target = Deserialize(type, ms);
            ms.Close();
            ms.Dispose();
            return target;
        }
        #endregion

        #region 二进制文件序列化/反序列化

        /// <summary>
        /// 将对象以二进制格式存储在文件中
        /// </summary>
        /// <param name="analysisProject">数据对象</param>
        /// <param name="fileName">序列化对象到文件中</param>
        public static void SerializationBin(object analysisProject, string fileName)
        {
            // Exceptions from opening the file or from serializing are not caught here.
            // BinaryFormatter throws SerializationException for any object in the graph whose type
            // is not marked serializable.
            using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binaryFormatter.Serialize(fs, analysisProject);
                fs.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// 将二进制格式反序列化为对象
        /// </summary>
        /// <param name="serialData">序列化数据</param>
        /// <returns>返回object</returns>
        public static Object DeSerializationBin(string serialData)
        {
            object result = null;
            try
            {
                // The file is opened for reading with FileShare.Read, so the open fails while
                // another process holds the file open for writing.
                using (FileStream fs = new FileStream(serialData, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    result = binaryFormatter.Deserialize(fs);
                    fs.Flush();
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // Each failure, whether a missing file or a bad payload, is logged and becomes a
                // null result instead of an exception.
                LogHelper.Error.Append(ex);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// 将二进制格式反序列化为对象
        /// </summary>
        /// <param name="serialData">序列化数据</param>
        /// <returns>返回object</returns>
        public static T DeSerializationBin<T>(string serialData)
        {
            object result = null;
            try
            {
                using (FileStream fs = new FileStream(serialData, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder is given T so that BindToType can compare incoming type names
                    // against it; it must be set before Deserialize, because BindToType reads
                    // ObjectType for each type it resolves.
                    ConversionBinder conversionBinder = new ConversionBinder();
                    conversionBinder.ObjectType = typeof(T);
                    binaryFormatter.Binder = conversionBinder;
                    result = binaryFormatter.Deserialize(fs);
                    fs.Flush();
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                result = null;
            }
            // After a failure result is null, so for a reference type T the caller gets null.
            return (T)result;
        }

        /// <summary>
        /// 将二进制格式反序列化为对象
        /// </summary>
        /// <param name="serialData">序列化数据</param>
        /// <returns>返回object</returns>
        public static Object DeSerializationBinSrc(string serialData)
        {
            object result = new object();
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                string str64 = serialData;
                // Here serialData is Base64 text, not a file path; malformed Base64 throws
                // FormatException, which is caught below and logged.
                Byte[] buffer = System.Convert.FromBase64String(str64);
                MemoryStream memory = new MemoryStream(buffer);
                result = binaryFormatter.Deserialize(memory);
            }
            catch (Exception ex)
            {
                // The placeholder object assigned at the start is replaced on every path, so
                // callers get either the deserialized graph or null.
                LogHelper.Error.Append(ex);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// 将二进制格式反序列化为对象
        /// </summary>
        /// <param name="fileName">序列化文件</param>
        /// <returns>返回object</returns>
        public static Object DeSerializationBinFromFile(string fileName)
        {
            try
            {
                object result = null;

                // This FileStream overload opens with read/write access and read sharing, so the
                // caller needs write permission on the file even though it is only read.
                using (FileStream fs = new FileStream(fileName, FileMode.Open))
                {
                    System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    result = formatter.Deserialize(fs);
                    fs.Close();
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return null;
        }

        #endregion

        #region 泛型序列化

        /// <summary>
        /// 序列化到文件
        /// </summary>
        /// <typeparam name="T">泛型类</typeparam>
        /// <param name="attribute">T类实例</param>
        /// <param name="fileName">文件路径</param>
        /// <returns>bool是否成功</returns>
        public static bool Serialize<T>(T attribute, string fileName)
        {
            bool result = false;
            try
            {
                // The serializer is built from T, not from the runtime type of attribute;
                // FileMode.Create below replaces any existing file.
                XmlSerializer xmlser = new XmlSerializer(typeof(T));
                Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Delete);
                xmlser.Serialize(stream, attribute);
                stream.Close();
                // True is returned only after serializing and closing both complete; any exception
                // is logged and false is returned.
                result = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return result;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string fileName)
        {
            try
            {
                XmlSerializer xmlser = new XmlSerializer(typeof(T));
                // FileShare.Delete lets other processes delete or rename the file while it is
                // open, but not read or write it.
                Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Delete);
                T modelData = (T)xmlser.Deserialize(stream);
                stream.Close();
                return modelData;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                // Any failure, such as a missing file or bad XML, is logged and yields default(T),
                // which is null for reference types.
                return default(T);
            }
        }

        /// <summary>
        /// 将泛型类型对象序列化为二进制字节数组
        /// </summary>
        /// <typeparam name="T">泛型类型，数据类型</typeparam>
        /// <param name="obj">泛型类型</param>
        /// <returns>二进制字节数组</returns>
        public static Byte[] Serialize2Binary<T>(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer  = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                serializer.Serialize(ms, obj);
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// 将二进制字节数组反序列化为泛型类型对象
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="bytes">二进制字节数组</param>
        /// <returns>泛型类型</returns>
        public static T DeSerializeFromBytes<T>(Byte[] bytes) where T : ErrorLocation
        {
            // T must derive from ErrorLocation. The payload is deserialized without a binder and
            // then cast, so a payload of another type throws InvalidCastException. Errors are not
            // caught here.
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter deserializer  = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                Object result = deserializer.Deserialize(ms);
                ms.Close();
                return (T)result;
            }
        } 

        #endregion


    }


    /// <summary>
    /// 二进制还原
    /// </summary>
    public class ConversionBinder : System.Runtime.Serialization.SerializationBinder
    {
        #region 还原特定类型

        private Type _type;

        /// <summary>
        /// 转化程序集
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public override Type BindToType(string assemblyName, string typeName)
        {

            // This reads _type, so ObjectType must be set first; if it is unset, this line throws
            // NullReferenceException.
            string sourceAssemblyName = _type.Assembly.FullName;
            string sourceTypeName = _type.FullName;

            string targetAssemblyName = assemblyName;
            string targetTypeName = typeName;

            if (assemblyName == sourceAssemblyName && typeName == sourceTypeName)
            {
                targetTypeName = _type.FullName;
            }
            // Resolves "typeName,assemblyName" through Type.GetType, which returns null when the
            // type cannot be found; for example "N.T,Asm" looks up type N.T in assembly Asm.
            return Type.GetType(String.Format("{0},{1}", targetTypeName, targetAssemblyName));
        }

        #endregion

        /// <summary>
        /// Type whose assembly and full name BindToType compares against;
        /// DeSerializationBin&lt;T&gt; sets it to T.
        /// </summary>
        public Type ObjectType
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
