/*
 * Base class for the WeChat pay models. It holds the app ID, merchant ID and signing key, and
 * supplies helpers that PayInfo and PayNotifyInfo share. GetRandomString makes nonces.
 * CheckXmlString screens text before GetXmDoc parses it with no resolver, and GetXmlValue reads
 * one child of the root. ConvertXmlToString rebuilds the sorted key=value signing string that an
 * incoming notice is checked against, and BuildReturnXml writes the reply.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Ladder.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Torlador.Melbetro.Ladder.Wechat
{
    public abstract class PayBase : BizObjectBase, ILadderModel
    {
        public string AppId { get; set; }
        public string MerchId { get; set; }
        /// <summary>
        /// Appended as key=... at the end of every signing string built in this class and the
        /// derived ones.
        /// </summary>
        public string PayKey { get; set; }

        #region Protected

        /// <summary>
        /// Builds the string 5 bits at a time. Each 8-byte draw keeps only its low 5 bytes and
        /// spends them as characters from a 32-letter alphabet, low bits first. The inner loop
        /// stops when the value reaches zero, so one draw yields at most 8 characters and an
        /// all-zero draw yields none, and the outer loop draws again. For length 32 that takes at
        /// least 4 draws. A length below 1 returns an empty string.
        /// </summary>
        protected string GetRandomString(int length = 15)
        {
            if (length < 1)
            {
                return string.Empty;
            }

            RandomNumberGenerator random = RandomNumberGenerator.Create();
            byte[] rndBytes = new byte[8];
            // Equals 31, so each masked value is an index from 0 to 31 into the alphabet below.
            const ulong ValueMask = (ulong)(1 << 5 /*2^^5 = 32*/) - 1;    // 5 bits (11111)
            ulong value = 0;
            int i = 0;

            // each digit takes 5 bits
            StringBuilder sb = new StringBuilder(length / 5 * 5 + 5);

            while (sb.Length < length)
            {
                random.GetBytes(rndBytes);

                // clear the last three bytes, that is digit `0` in base-32.
                rndBytes[5] = rndBytes[6] = rndBytes[7] = 0;

                //NOTE: since little-endian.
                value = BitConverter.ToUInt64(rndBytes, 0);
                while (value > 0 && sb.Length < length)
                {
                    i = (int)(ValueMask & value);
                    sb.Append("ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[i]);
                    value = value >> 5;
                }

            }

            return sb.ToString();

        }
        /// <summary>
        /// 检测XMl是否合法
        /// </summary>
        /// <param name="xml">XML字符串</param>
        protected bool CheckXmlString(string xml)
        {
            // Returns false for null or empty text and for text containing either literal entity
            // declaration below; callers then skip parsing altogether.
            if (string.IsNullOrEmpty(xml))
            {
                return false;
            }

            if (xml.Contains("!ENTITY xxe SYSTEM"))
            {
                return false;
            }

            if (xml.Contains("!ENTITY % xxe SYSTEM"))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 解析XML为XmlDocment
        /// </summary>
        protected XmlDocument GetXmDoc(string strXml)
        {
            // With XmlResolver set to null, nothing external is fetched while loading. Malformed
            // text makes LoadXml throw XmlException to the caller.
            XmlDocument xmldoc = new XmlDocument() { XmlResolver = null };
            xmldoc.LoadXml(strXml);
            return xmldoc;
        }
        /// <summary>
        /// 获取XmlDocment中指定名称的值
        /// </summary>
        protected string GetXmlValue(XmlDocument xmlDocument, string nodeName)
        {
            string data = string.Empty;
            // nodeName is read as an XPath relative to the root element. A missing node gives an
            // empty string, so callers compare the result with "SUCCESS" without a null check.
            XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(nodeName);
            if (node != null)
            {
                data = node.InnerText;
            }
            return data;
        }
        /// <summary>
        /// 拼接返回微信的XML
        /// </summary>
        protected string BuildReturnXml(string returnCode, string returnMsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<xml>");
            // Both values are placed inside CDATA sections exactly as given.
            sb.Append("<return_code><![CDATA[" + returnCode + "]]></return_code>");
            sb.Append("<return_msg><![CDATA[" + returnMsg + "]]></return_msg>");
            sb.Append("</xml>");
            return sb.ToString();
        }
        /// <summary>
        /// 将Xml转为排序的字符串
        /// </summary>
        protected string ConvertXmlToString(string xmlString)
        {
            // Example: with PayKey K, <xml><b>2</b><a>1</a><sign>X</sign><c></c></xml> gives
            // a=1&b=2&key=K. sign, in any letter case, is left out, and so are empty values.
            StringBuilder sb = new StringBuilder();
            Dictionary<string, string> dictData = new Dictionary<string, string>();
            try
            {
                XmlDocument doc = new XmlDocument() { XmlResolver = null };
                doc.LoadXml(xmlString);
                XmlElement root = doc.DocumentElement;
                int nodeCount = root.ChildNodes.Count;

                ArrayList akeys = new ArrayList();
                for (int i = 0; i < nodeCount; i++)
                {
                    var nodeName = root.ChildNodes[i].Name.Trim();
                    var nodeValue = root.ChildNodes[i].InnerText.Trim();
                    // A repeated element name makes Add throw. Pairs are appended only after this
                    // loop, so the catch below then returns an empty string.
                    dictData.Add(nodeName, nodeValue);
                    akeys.Add(nodeName);
                }
                akeys.Sort();
                foreach (var akey in akeys)
                {
                    var avalue = dictData[akey.ToString()];
                    if (!akey.ToString().ToLower().Equals("sign") && avalue != null && !avalue.Equals(""))
                    {
                        sb.Append(akey.ToString().Trim() + "=" + avalue.Trim() + "&");
                    }
                }
                sb.Append("key=" + PayKey.Trim());
            }
            catch (System.Exception) { }

            // Any failure is swallowed and the partial builder is returned: empty after a parse
            // error, or the pairs without key= when PayKey is null.
            return sb.ToString();
        }
        #endregion

    }
}
