/*
 * Builds and reads a socket message envelope: a set of header fields plus a Body string that
 * carries one serialized IMessage. Outgoing, a constructor or SetBody flattens the message into
 * "{Name:value,...}" text by reflection and stores it as Base64 or GZip text according to
 * BodyFormat. ToString writes every header field in the same flat form, and GetBytes
 * Base64-encodes that and ends it with a newline. Incoming, Parse decodes the Base64, splits on
 * commas and restores each field through SetPropertValue, gluing pieces that have no colon back
 * onto the field before them. GetBody<T> then decodes Body and fills a new T, but only when
 * ContentType names exactly T's full type name.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// Socket协议头
    /// </summary>
    public class MessageEntity : IMessageEntity
    {
        /// <summary>
        /// Backing field for From; the setter writes it only while it still holds Unknown.
        /// </summary>
        private MessageFromHostType _from;

        /// <summary>
        /// 开放平台商户ID
        /// </summary>
        public Int64 MerchId { get; set; }

        /// <summary>
        /// 表明该消息的来源
        /// </summary>
        public MessageFromHostType From
        {
            get
            {
                return _from;
            }
            set
            {
                // The first value other than Unknown is kept: after From = A, a later From = B
                // leaves A, while assigning Unknown leaves the field open for a later value.
                _from = _from == MessageFromHostType.Unknown ? value : _from;
            }
        }

        /// <summary>
        /// 是否需要回复
        /// </summary>
        public bool Receipt { get; set; }

        /// <summary>
        /// 固定字符串:TORLADOR_MSG
        /// </summary>
        public string Header { get; set; } = "TORLADOR_MSG";

        /// <summary>
        /// 发送放寄存的鉴权密码等信息
        /// </summary>
        public string Authorization { get; set; } = "";

        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; } = "1.0";

        /// <summary>
        /// 消息应用服务地址
        /// </summary>
        public string ReplayChannelName { get; set; } = "";

        /// <summary>
        /// 发送方发送时间戳
        /// </summary>
        public Int64 Time { get; set; } = DateTime.Now.ToLongTimeStamp();

        /// <summary>
        /// 消息标识
        /// </summary>
        public string MessageId { get; set; } = "";

        /// <summary>
        /// 发送方的消息发送量
        /// </summary>
        public Int32 Count { get; set; } = 1;

        /// <summary>
        /// Body内容的类型
        /// </summary>
        public string ContentType { get; private set; } = typeof(string).FullName;

        /// <summary>
        /// Body数据格式
        /// </summary>
        public BodyFormatType BodyFormat { get; private set; } = BodyFormatType.Json;

        /// <summary>
        /// 内容体
        /// </summary>
        public string Body { get; protected set; } = "";

        /// <summary>
        /// 消息签名
        /// </summary>
        public string Signature { get; set; } = "";

        /// <summary>
        /// 固定字符串：====
        /// </summary>
        public string End { get; private set; } = "====";

        /// <summary>
        /// 来源ip
        /// </summary>
        public string FromIp { get; set; } = "";

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; } = "";

        /// <summary>
        /// 初始化
        /// </summary>
        public MessageEntity()
        { }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="from">来自哪个终端</param>
        public MessageEntity(MessageFromHostType from)
        {
            // Because of the From setter rule, a non-Unknown from passed here can't be replaced
            // later, including by a "From:" field met during Parse.
            this.From = from;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public MessageEntity(IMessage body, MessageFromHostType from, BodyFormatType bodyFormat = BodyFormatType.Json)
        {
            // Publish messages bring their own JsonObject body and take ContentType from
            // TargetMessageTypeAttribute instead of the runtime type; this branch sets neither
            // Title nor Receipt.
            if (body is IPublishMessage)
            {
                var targetMessageType = body.GetType();
                var targetMessageAttr = targetMessageType.GetCustomAttribute<TargetMessageTypeAttribute>();
                if (targetMessageAttr == null)
                {
                    throw new System.Exception("类" + targetMessageType.FullName + "必须包含TargetMessageTypeAttribute特性");
                }

                // Only JsonCompress compresses; the JsonObject overload stores any other requested
                // format, Object included, as Base64 with BodyFormat Json.
                SetBodyString(body.Key, targetMessageAttr.MessageType, ((IPublishMessage)body).MessageBody, bodyFormat == BodyFormatType.JsonCompress);
            }
            else
            {
                // This path also copies the message's Title and DefaultReceipt.
                SetBody(body, bodyFormat: bodyFormat);
            }

            this.From = from;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="header">消息头</param>
        /// <param name="version">版本号</param>
        protected MessageEntity(string header, string version = "1.0")
        {
            Header = header;
            Version = version;
        }

        /// <summary>
        /// 获取消息
        /// </summary>
        public virtual T GetBody<T>() where T : IMessage
        {
            // ContentType is compared with T's full name as an exact string, so a mismatch returns
            // default(T), which is null when T is a reference type, instead of throwing.
            if (ContentType != typeof(T).FullName)
            {
                return default(T);
            }
            // Decodes Body by BodyFormat, then maps the flat Name:value text onto a new T by
            // reflection.
            return DeserializeBodyFromJsonString<T>(GetBodyString());
        }

        /// <summary>
        /// 获取消息体字符串
        /// </summary>
        public string GetBodyString()
        {
            string result = "";
            // Object and Json are both stored as Base64; any other BodyFormat value falls through
            // and yields "".
            switch (BodyFormat)
            {
                case BodyFormatType.Object:
                    result = DecodeBase64(this.Body);
                    break;

                case BodyFormatType.Json:
                    result = DecodeBase64(this.Body);
                    break;

                case BodyFormatType.JsonCompress:
                    // JsonCompress bodies hold the text made by GZipCompressString in
                    // GetMessageBodyString and are read back as UTF-8.
                    result = this.Body.GZipDecompressString(Encoding.UTF8);
                    break;
            }
            return result;
        }

        /// <summary>
        /// 设置消息
        /// </summary>
        public MessageEntity SetBody(IMessage body, BodyFormatType bodyFormat = BodyFormatType.Json)
        {
            if (body == null)
            {
                throw new ArgumentNullException(nameof(body));
            }
            // The body is encoded before it is stored; the string overload it calls keeps that
            // encoded text as it is.
            string bodyString = GetMessageBodyString(body, bodyFormat);
            this.SetBodyString(body.Key, body.GetType().FullName, bodyString, bodyFormat);
            this.Title = body.GetText();
            // Receipt can only be switched on here: if it is already true, a message with
            // DefaultReceipt false leaves it true.
            this.Receipt = this.Receipt || body.DefaultReceipt;
            return this;
        }

        /// <summary>
        /// 设置消息
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="contentType"></param>
        /// <param name="body"></param>
        /// <param name="compress">是否压缩</param>
        public MessageEntity SetBodyString(string msgKey, string contentType, JsonObject body, bool compress = false)
        {
            // The JsonObject is flattened, then Base64-encoded or compressed, before being stored
            // with the matching BodyFormat.
            string bodyString = GetMessageBodyString(body, compress ? BodyFormatType.JsonCompress : BodyFormatType.Json);
            this.ContentType = contentType;
            this.Body = bodyString;
            this.BodyFormat = compress ? BodyFormatType.JsonCompress : BodyFormatType.Json;
            this.MessageId = msgKey;
            return this;
        }

        /// <summary>
        /// 设置消息
        /// </summary>
        public MessageEntity SetBodyString(string msgKey, string contentType, string body, BodyFormatType bodyFormat = BodyFormatType.Json)
        {
            #region 数据合法性校验
            // The 10000 limit applies to the encoded text, not the raw message: Base64 grows about
            // 4/3, so roughly 7500 UTF-8 bytes of flat text already reach 10000 characters and
            // throw.
            if (body.Length > 10000)
            {
                throw new System.Exception("body数据长度(" + body.Length.ToString() + ")大于10000。");
            }
            #endregion

            this.ContentType = contentType;
            this.Body = body;
            this.BodyFormat = bodyFormat;
            this.MessageId = msgKey;
            return this;
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        private void SetPropertValue(string name, string value)
        {
            // Names are matched case-insensitively through ToUpper; unknown names are ignored, and
            // FromIp and Title have no case here, so Parse never restores them.
            switch (name.ToUpper())
            {
                case ("HEADER"):
                    Header = value;
                    break;

                case ("AUTHORIZATION"):
                    Authorization = value;
                    break;

                case ("MERCHID"):
                    MerchId = value.ConvertTo<Int64>();
                    break;

                case ("REPLAYCHANNELNAME"):
                    ReplayChannelName = value;
                    break;

                case ("RECEIPT"):
                    Receipt = value.ConvertTo<bool>();
                    break;

                case ("MESSAGEID"):
                    MessageId = value;
                    break;

                case ("FROM"):
                    // Even with a valid value, the From setter keeps an earlier non-Unknown
                    // source.
                    From = value.ConvertTo<MessageFromHostType>(MessageFromHostType.Unknown);
                    break;

                case ("VERSION"):
                    Version = value;
                    break;

                case ("TIME"):
                    Time = value.ConvertTo<Int64>();
                    break;

                case ("COUNT"):
                    // Count passes 1 as the fallback argument, matching its initial value.
                    Count = value.ConvertTo<int>(1);
                    break;

                case ("CONTENTTYPE"):
                    ContentType = value;
                    break;

                case ("BODYFORMAT"):
                    // BodyFormat passes Json as its fallback argument, so GetBodyString then reads
                    // Body as Base64.
                    BodyFormat = value.ConvertTo<BodyFormatType>(BodyFormatType.Json);
                    break;

                case ("BODY"):
                    Body = value;
                    break;

                case ("SIGNATURE"):
                    Signature = value;
                    break;

                case ("END"):
                    End = value;
                    break;
            }
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        private object GetPropertValue(string name)
        {
            // Unknown names, including the empty name, give null, so Parse's rejoin step builds
            // "," + piece from it and SetPropertValue then drops it.
            object result = null;
            switch (name.ToUpper())
            {
                case ("HEADER"):
                    result = Header;
                    break;

                case ("AUTHORIZATION"):
                    result = Authorization;
                    break;

                case ("MERCHID"):
                    result = MerchId;
                    break;

                case ("REPLAYCHANNELNAME"):
                    result = ReplayChannelName;
                    break;

                case ("RECEIPT"):
                    result = Receipt;
                    break;

                case ("MESSAGEID"):
                    result = MessageId;
                    break;

                case ("FROM"):
                    result = From;
                    break;

                case ("VERSION"):
                    result = Version;
                    break;

                case ("TIME"):
                    result = Time;
                    break;

                case ("COUNT"):
                    result = Count;
                    break;

                case ("CONTENTTYPE"):
                    result = ContentType;
                    break;

                case ("BODYFORMAT"):
                    result = BodyFormat;
                    break;

                case ("BODY"):
                    result = Body;
                    break;

                case ("SIGNATURE"):
                    result = Signature;
                    break;

                case ("END"):
                    result = End;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取消息内容字节数据
        /// </summary>
        public byte[] GetBytes(bool encrypt = false)
        {
            #region 字节数据转换
            // The whole envelope, Body included, is Base64-encoded once more, so the frame holds
            // no commas or raw newlines.
            string str = EncodeBase64(ToString());
            // The trailing newline marks the end of a frame; DecodeBase64 trims newline characters
            // before decoding.
            return Encoding.UTF8.GetBytes(str + System.Environment.NewLine);
            #endregion
        }

        /// <summary>
        /// Fields are written as Name:value with commas and no quoting or escaping; Parse relies on
        /// this exact shape and restores a value that contains commas by rejoining pieces.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.Append("{");
            str.Append($"Header:{Header},");                //固定字符串:TORLADOR_MSG
            str.Append($"Authorization:{Authorization},");  //鉴权信息
            str.Append($"MerchId:{MerchId},");              //开放平台商户ID
            str.Append($"ReplayChannelName:{ReplayChannelName},");//消息应用服务地址
            str.Append($"Receipt:{Receipt},");              //是否需要回复
            str.Append($"MessageId:{MessageId},");          //消息标识
            str.Append($"From:{From.ToString()},");           //消息来源
            str.Append($"Version:{Version},");              //版本号
            str.Append($"Time:{Time},");                    //发送方发送时间戳
            str.Append($"Count:{Count},");                  //发送方的消息发送量
            str.Append($"ContentType:{ContentType},");      //Body内容的类型
            str.Append($"BodyFormat:{BodyFormat.ToString()},");//Body数据格式

            str.Append($"Body:{Body},");                    //内容体
            //先添加消息内容，再添加签名
            str.Append($"Signature:{Signature},");          //消息签名
            str.Append($"End:{End}");                       //固定字符串：====
            str.Append("}");

            return str.ToString();
        }

        #region 静态方法

        /// <summary>
        /// 获取消息Body字符串
        /// </summary>
        public static string GetMessageBodyString(IMessage body, BodyFormatType bodyFormat = BodyFormatType.Json)
        {
            // A publish message is wrapped as a JsonObject with StringFormatType.None and then
            // encoded by the JsonObject overload.
            if (body is IPublishMessage)
            {
                return GetMessageBodyString(new JsonObject(((IPublishMessage)body).MessageBody, StringFormatType.None), bodyFormat);
            }

            // Object and Json both end up as Base64 of the flat text; JsonCompress uses GZip
            // instead.
            string bodyString = SerializeBodyToJsonString(body);
            switch (bodyFormat)
            {
                case BodyFormatType.Object:
                    bodyString = EncodeBase64(bodyString);
                    break;

                case BodyFormatType.Json:
                    bodyString = EncodeBase64(bodyString);
                    break;

                case BodyFormatType.JsonCompress:
                    bodyString = bodyString.GZipCompressString();
                    break;
            }

            return bodyString;

        }

        /// <summary>
        /// 获取消息Body字符串
        /// </summary>
        public static string GetMessageBodyString(JsonObject body, BodyFormatType bodyFormat = BodyFormatType.Json)
        {
            string bodyString = SerializeBodyToJsonString(body);
            switch (bodyFormat)
            {
                case BodyFormatType.Object:
                    bodyString = EncodeBase64(bodyString);
                    break;

                case BodyFormatType.Json:
                    bodyString = EncodeBase64(bodyString);
                    break;

                case BodyFormatType.JsonCompress:
                    bodyString = bodyString.GZipCompressString();
                    break;
            }
            return bodyString;
        }

        /// <summary>
        /// 获取消息结构描述
        /// </summary>
        /// <typeparam name="T">消息类型</typeparam>
        public static string GetMessageSchema<T>() where T : IMessage
        {
            return GetMessageSchema(typeof(T));
        }

        /// <summary>
        /// 获取消息结构描述
        /// </summary>
        /// <param name="msgType">消息类型</param>
        public static string GetMessageSchema(Type msgType)
        {
            // The interface is looked up by its full name; a type that doesn't implement IMessage
            // gets an explanatory string back instead of an exception.
            if (msgType.GetInterface(typeof(IMessage).FullName) == null)
            {
                return "Message类型" + msgType.FullName + "未实现接口" + typeof(IMessage).FullName;
            }

            //Message构造方法中是为Message属性赋值，此处是为了获取所有Message属性名称
            var constrs = msgType.GetConstructors().Where(p => p.GetParameters().Length == 0);
            // A type with no public parameterless constructor gets the same text as one lacking
            // IMessage.
            if (constrs.Count() == 0)
            {
                //未实现构造函数
                return "Message类型" + msgType.FullName + "未实现接口" + typeof(IMessage).FullName;
            }
            // The schema is the JSON of a default instance, so its property values are whatever
            // that constructor assigns.
            var msg = constrs.FirstOrDefault().Invoke(new object[] { });
            if (msg == null)
            {
                return "GetMessageSchema-获取消息结构失败。";
            }
            return msg.GetJsonString();
        }

        /// <summary>
        /// 获取消息类型绑定的消息结构（<see cref="MessageSchemaBoundAttribute"/>），未绑定返回null
        /// </summary>
        /// <param name="msgType">消息类型</param>
        public static IMessageSchemaBound GetMessageSchemaBound(Type msgType)
        {
            // Returns null when the type has no MessageSchemaBoundAttribute.
            return msgType.GetCustomAttribute<MessageSchemaBoundAttribute>();
        }

        /// <summary>
        /// Turns flat "{Name:value,...}" text into pairs in the order they were read, e.g.
        /// "{Name:a,b,Age:3}" gives Name = "a,b" and Age = "3". The first piece must hold a colon,
        /// since otherwise the rejoin branch looks up the key "" and the dictionary throws
        /// KeyNotFoundException.
        /// </summary>
        private static KeyValuePair<string, string>[] FormatJsonString(string jsonString)
        {
            Dictionary<string, string> dicValues = new Dictionary<string, string>();
            // Trim removes every leading '{' and trailing '}', so a last value that ends in '}'
            // loses it; RemoveEmptyEntries drops the empty piece left by the trailing comma that
            // the serializer writes.
            var jsonStrs = jsonString.Trim('{').Trim('}').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            string name = "";
            string pervName = "";
            foreach (var str in jsonStrs)
            {
                int splitIndex = str.IndexOf(':');
                name = splitIndex > 0 ? str.Substring(0, splitIndex) : "";
                // The body writes each name right after its comma, so after the first a piece starts a new value only where
                // its name holds no space and wasn't read yet; otherwise its comma and colon were in the value before it.
                if (splitIndex > 0 && (pervName == "" || (!dicValues.ContainsKey(name) && !name.Any(char.IsWhiteSpace))))
                {
                    dicValues.Add(name, str.Substring(splitIndex + 1).Trim('\'').Trim('"'));
                    pervName = name;
                }
                else
                {
                    // Quotes are trimmed from each piece on its own, so a rejoined value loses
                    // quotes at every comma boundary.
                    dicValues[pervName] = dicValues[pervName] + "," + str.Trim('\'').Trim('"');
                }
            }
            return dicValues.ToArray();
        }

        /// <summary>
        /// 将消息序列化为字符串
        /// </summary>
        private static string SerializeBodyToJsonString(object obj)
        {
            // Null gives "" and a string passes through unchanged, without braces.
            if (obj == null)
            {
                return "";
            }

            if (obj is string)
            {
                return obj.ToString();
            }

            // Each value is written through its own ToString, and a trailing comma remains: keys
            // A=1 and B=2 give "{A:1,B:2,}", which FormatJsonString splits into "A:1" and "B:2".
            if (obj is JsonObject)
            {
                var jsonObj = (JsonObject)obj;
                StringBuilder jsonStr = new StringBuilder();

                jsonStr.Append("{");
                foreach (var key in jsonObj.Keys)
                {
                    if (jsonObj[key] == null)
                    {
                        jsonStr.Append($"{key}:null,");
                    }
                    else
                    {
                        jsonStr.Append($"{key}:{jsonObj[key]},");
                    }
                }
                jsonStr.Append("}");
                return jsonStr.ToString();
            }

            #region 利用反射将对象序列化成KeyValue
            // Every public instance property is read and written as Name:value using ToString, so
            // a bool appears as "True" and a nested object as its ToString text.
            var pInfos = obj.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            StringBuilder jsonStr2 = new StringBuilder();

            jsonStr2.Append("{");
            foreach (PropertyInfo pInfo in pInfos)
            {
                object value = pInfo.GetValue(obj);
                if (value == null)
                {
                    jsonStr2.Append($"{pInfo.Name}:null,");
                }
                else
                {
                    jsonStr2.Append($"{pInfo.Name}:{value},");
                }
            }
            jsonStr2.Append("}");
            return jsonStr2.ToString();
            #endregion
        }

        /// <summary>
        /// T is created through its parameterless constructor; keys with no matching property are
        /// skipped, and a property that can't be written or converted is logged and left at its
        /// initial value, so one bad field doesn't stop the rest.
        /// </summary>
        private static T DeserializeBodyFromJsonString<T>(string body)
        {
            var kvs = FormatJsonString(body);

            #region 利用反射将KeyValue反序列化成对象
            Type t = typeof(T);
            T m = (T)Activator.CreateInstance(typeof(T));
            foreach (var kv in kvs)
            {
                PropertyInfo pInfo = t.GetProperty(kv.Key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
                if (pInfo == null)
                {
                    continue;
                }

                if (!pInfo.CanWrite)
                {
                    new LogHook<MetaCodes>(MetaCodes.DeserializeMessageBodyError, $"类{t.FullName}属性{pInfo.Name}不可写").Error();
                    continue;
                }

                try
                {
                    pInfo.SetValue(m, kv.Value.ConvertTo(pInfo.PropertyType));
                }
                catch (System.Exception ex)
                {
                    new LogHook<MetaCodes>(MetaCodes.DeserializeMessageBodyError, $"类{t.FullName}属性{pInfo.Name}赋值发生异常：{ex}").Error();
                }
            }
            return m;
            #endregion
        }

        /// <summary>
        /// 解析为消息对象
        /// </summary>
        public static MessageEntity Parse(byte[] buffer, MessageFromHostType from)
        {
            // The bytes are read as UTF-8, and surrounding double quotes are trimmed before Base64
            // decoding.
            return Parse(Encoding.UTF8.GetString(buffer).Trim('"'), from);
        }

        /// <summary>
        /// 解析为消息对象
        /// </summary>
        public static MessageEntity Parse(string msgBase64Str, MessageFromHostType from)
        {
            string str = "";
            try
            {
                // If decoding fails, both failures are reported and the text is parsed as plain
                // flat text instead.
                str = DecodeBase64(msgBase64Str);
            }
            catch (System.Exception ex)
            {
                //解析失败，当做不是Base64字符串
                new ExceptionHook<MetaCodes>(MetaCodes.MessageEntityDecodeBase64Error, ex.ToString()).Submit(Torlador.Melbetro.Exception.OperationType.HiddenAndError, Log.LogSource.Operation);
                new ExceptionHook<MetaCodes>(MetaCodes.MessageEntityIsNotBase64, msgBase64Str).Submit(Torlador.Melbetro.Exception.OperationType.HiddenAndError, Log.LogSource.Operation);
                str = msgBase64Str;
            }
            // Any piece with a colon after its first character starts a new field; only pieces
            // without a colon are rejoined. Base64 text contains no commas or colons, so a Json or
            // Object body stays a single piece.
            var strs = str.Trim('{').Trim('}').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            string name = "";
            string pervName = "";
            // Created with from, so a non-Unknown from can't be overridden by a "From:" field in
            // the text.
            MessageEntity msgEntity = new MessageEntity(from);
            foreach (var key in strs)
            {
                int splitIndex = key.IndexOf(':');
                if (splitIndex > 0)
                {
                    name = key.Substring(0, splitIndex);
                    msgEntity.SetPropertValue(name, key.Substring(splitIndex + 1).Trim('\'').Trim('"'));
                    pervName = name;
                }
                else
                {
                    // Rejoins a piece with no colon onto the previous field: "Authorization:a"
                    // followed by "b" gives "a,b", and typed fields send the joined text through
                    // ConvertTo again.
                    msgEntity.SetPropertValue(pervName, msgEntity.GetPropertValue(pervName)?.ToString() + "," + key.Trim('\'').Trim('"'));
                }
            }
            return msgEntity;
        }

        /// <summary>
        /// 解析为消息对象
        /// </summary>
        public static MessageEntity<T> Parse<T>(string msgBase64Str) where T : IMessage
        {
            #region 数据准备
            string str = "";
            // Unlike the non-generic Parse, this checks the Base64 form first and reports nothing;
            // non-Base64 input is parsed as plain flat text.
            if (StringHelper.IsBase64(msgBase64Str))
            {
                str = DecodeBase64(msgBase64Str);
            }
            else
            {
                str = msgBase64Str;
            }
            #endregion

            var strs = str.Trim('{').Trim('}').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string name = "";
            string pervName = "";
            // No from argument is given here, so From comes only from a "From:" field in the text.
            MessageEntity<T> msgEntity = new MessageEntity<T>();
            foreach (var key in strs)
            {
                int splitIndex = key.IndexOf(':');
                if (splitIndex > 0)
                {
                    name = key.Substring(0, splitIndex);
                    msgEntity.SetPropertValue(name, key.Substring(splitIndex + 1).Trim('\'').Trim('"'));
                    pervName = name;
                }
                else
                {
                    msgEntity.SetPropertValue(pervName, msgEntity.GetPropertValue(pervName)?.ToString() + "," + key.Trim('\'').Trim('"'));
                }
            }
            return msgEntity;
        }

        /// <summary>
        /// 将消息对象转换为Base64字符串
        /// </summary>
        public static string ToBase64(MessageEntity entity)
        {
            // Gives the same text as GetBytes, without the UTF-8 conversion or the trailing
            // newline.
            return EncodeBase64(entity.ToString());
        }

        /// <summary>
        /// Base64解码
        /// </summary>
        private static string DecodeBase64(string base64Str)
        {
            // Strips newline characters at both ends, such as the one GetBytes appends as the
            // frame end.
            string str = base64Str.Trim(Environment.NewLine.ToArray()).Trim('\r').Trim('\n');

            // Restores missing padding: a length of 10 gives 10 % 4 = 2, so 2 '=' are added to
            // reach 12, and a length of 12 adds none. A length of 9 gets 3 '=', which
            // FromBase64String rejects with FormatException, and Parse(string, from) catches that.
            int fillCount = str.Length % 4 > 0 ? 4 - str.Length % 4 : 0;
            str = str.PadRight(str.Length + fillCount, '=');

            // The decoded bytes are read as UTF-8, matching EncodeBase64.
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }

        /// <summary>
        /// Base64编码
        /// </summary>
        private static string EncodeBase64(string str)
        {
            // Encodes the UTF-8 bytes of the text, the form DecodeBase64 expects.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }
        #endregion
    }
}
