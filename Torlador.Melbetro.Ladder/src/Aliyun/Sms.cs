/*
 * Sends text messages and queries delivery records through the Aliyun SMS API, using the generic
 * CommonRequest from the Aliyun core SDK. The factory stores the key ID, secret and region, and
 * each call builds a new client from them. It then sets the API action and query parameters and
 * wraps the outcome in an ApiResult. Success shows only that the call completed; ReturnCode and
 * ReturnSuccess carry the service's own verdict taken from the response JSON. The single-template
 * BatchSend builds a list and delegates to the list overload.
 */
using Torlador.Melbetro.Ladder.Core;
using System;
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using Torlador.Melbetro.BizModel;

namespace Torlador.Melbetro.Ladder.Aliyun
{
    public class Sms
    {

        #region core

        /// <summary>
        /// One recipient of a batch. TemplateParam is appended to the JSON array through its
        /// ToString text without quoting, so that text must already be a JSON value.
        /// </summary>
        public struct SmsData
        {
            public string PhoneNumber;
            public object TemplateParam;

        }

        /// <summary>
        /// The region defaults to "default" when it is not given.
        /// </summary>
        public static Sms New(string accessKeyId, string secret, string regionId = "default")
        {
            return new Sms(accessKeyId, secret, regionId);
        }

        public string AccessKeyId { get; private set; }
        public string Secret { get; private set; }
        public string RegionId { get; private set; }

        private Sms(string accessKeyId, string secret, string regionId = "default")
        {
            AccessKeyId = accessKeyId;
            Secret = secret;
            RegionId = regionId;
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="phoneNumbers">支持对多个手机号码发送短信，手机号码之间以半角逗号（,）分隔。上限为1000个手机号码。</param>
        /// <param name="templateCode">阿里云短信模板ID</param>
        /// <param name="signName">短信签名</param>
        /// <param name="templateParam">短信模板中的变量</param>
        /// <param name="outId">选填，外部流水扩展字段</param>
        /// <param name="smsUpExtendCode">上行短信扩展码</param>
        /// <returns></returns>
        public ApiResult Send(string phoneNumbers, string templateCode, string signName, object templateParam, string outId = null, string smsUpExtendCode = null)
        {
            ApiResult result = new ApiResult(true);
            result.HelpUrl = "https://help.aliyun.com/document_detail/101414.html?spm=a2c4g.11186623.2.11.3b583e2c2e8UaN&tdsourcetag=s_pcqq_aiomsg";

            // A new client is built for every request from the stored region, key ID and secret.
            IAcsClient client = new DefaultAcsClient(DefaultProfile.GetProfile(RegionId, this.AccessKeyId, Secret));
            CommonRequest request = new CommonRequest();

            request.Method = MethodType.POST;
            request.Domain = "dysmsapi.aliyuncs.com";
            request.Version = "2017-05-25";
            request.Action = "SendSms";
            request.QueryParameters.Add("PhoneNumbers", phoneNumbers);
            request.QueryParameters.Add("TemplateCode", templateCode);
            request.QueryParameters.Add("SignName", signName);
            // The parameter's ToString text is sent as is. A null templateParam throws here,
            // before any request, and this exception is not caught.
            request.QueryParameters.Add("TemplateParam", templateParam.ToString());
            // The optional parameters are added only when they are non-null, so empty strings are
            // still sent.
            if (smsUpExtendCode != null)
            {
                request.QueryParameters.Add("SmsUpExtendCode", smsUpExtendCode);//上行短信扩展码
            }
            if (outId != null)
            {
                request.QueryParameters.Add("OutId", outId);

            }

            try
            {
                // Only ServerException and ClientException are caught; any other exception,
                // including one raised while reading the response, reaches the caller.
                CommonResponse response = client.GetCommonResponse(request);
                result.Success = true;
                result.Message = "API接口调用成功";
                result.ReturnData = response.Data;
                var js = result.ReturnJson;
                result.ReturnMessage = js.Get<string>("Message");
                // The code is upper-cased before the comparison, so "ok" and "OK" both count as
                // success.
                result.ReturnCode = js.Get<string>("Code").ToUpper();
                result.ReturnSuccess = result.ReturnCode == "OK";
            }
            catch (ServerException e)
            {
                result.Success = false;
                result.Message = "系统发生异常";
                result.ReturnData = e.ToString();
            }
            catch (ClientException e)
            {
                result.Success = false;
                result.Message = "系统发生异常";
                result.ReturnData = e.ToString();
            }

            return result;

        }

        /// <summary>
        /// 批量发送一样的短信
        /// </summary>
        /// <param name="templateCode"></param>
        /// <param name="signName"></param>
        /// <param name="templateParam"></param>
        /// <param name="phoneNumbers"></param>
        /// <returns></returns>
        public ApiResult BatchSend(string templateCode, string signName, object templateParam, params string[] phoneNumbers)
        {
            // Pairs every number with the same template parameter. An empty number list becomes an
            // empty array, which the list overload rejects.
            System.Collections.Generic.List<SmsData> list = new System.Collections.Generic.List<SmsData>();

            foreach (var item in phoneNumbers)
            {
                list.Add(new SmsData() { PhoneNumber = item, TemplateParam = templateParam });
            }

            return BatchSend(templateCode, signName, list.ToArray());
        }

        /// <summary>
        /// 批量发送不一样的短信
        /// </summary>
        /// <param name="templateCode"></param>
        /// <param name="signName"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public ApiResult BatchSend(string templateCode, string signName, params SmsData[] list)
        {
            ApiResult result = new ApiResult(true);
            result.HelpUrl = "https://help.aliyun.com/document_detail/102364.html?spm=a2c4g.11186623.6.615.13a956e06JOD5Q";

            // An empty list returns a failed result without sending anything; a null list throws
            // here.
            if (list.Length == 0)
            {
                result.Success = false;
                result.Message = "要发送的对象为空";
                return result;
            }

            IAcsClient client = new DefaultAcsClient(DefaultProfile.GetProfile(RegionId, this.AccessKeyId, Secret));
            CommonRequest request = new CommonRequest();

            request.Method = MethodType.POST;
            request.Domain = "dysmsapi.aliyuncs.com";
            request.Version = "2017-05-25";
            request.Action = "SendBatchSms";

            System.Text.StringBuilder ndlist = new System.Text.StringBuilder();
            System.Text.StringBuilder signlist = new System.Text.StringBuilder();
            System.Text.StringBuilder paramlist = new System.Text.StringBuilder();
            // Puts a separator before every entry except the first, so the three arrays stay
            // aligned by index.
            bool flag = false;
            foreach (var item in list)
            {
                if (flag)
                {
                    ndlist.Append(",");
                    paramlist.Append(",");
                    signlist.Append(",");
                }
                // Phone numbers and the sign are wrapped in quotes, and the sign is repeated once
                // per recipient. Two recipients give two sign entries.
                ndlist.Append("\"" + item.PhoneNumber + "\"");
                // Parameters are appended unquoted: {"c":"1"} and {"c":"2"} become
                // [{"c":"1"},{"c":"2"}].
                paramlist.Append(item.TemplateParam.ToString());
                signlist.Append("\"" + signName + "\"");
                flag = true;
            }

            request.QueryParameters.Add("PhoneNumberJson", "[" + ndlist.ToString() + "]");//接收短信的手机号码。

            request.QueryParameters.Add("SignNameJson", "[" + signlist.ToString() + "]");//管理控制台中配置的短信签名。

            request.QueryParameters.Add("TemplateParamJson", "[" + paramlist.ToString() + "]");//短信模板变量替换JSON串,友情提示:如果JSON中需要带换行符,请参照标准的JSON协议。

            request.QueryParameters.Add("TemplateCode", templateCode);



            try
            {
                // Response handling matches Send: the code is upper-cased and compared with "OK",
                // and only the two SDK exception types are caught.
                CommonResponse response = client.GetCommonResponse(request);
                result.Success = true;
                result.Message = "API接口调用成功";
                result.ReturnData = response.Data;
                var js = result.ReturnJson;
                result.ReturnMessage = js.Get<string>("Message");
                result.ReturnCode = js.Get<string>("Code").ToUpper();
                result.ReturnSuccess = result.ReturnCode == "OK";
            }
            catch (ServerException e)
            {
                result.Success = false;
                result.Message = "系统发生异常";
                result.ReturnData = e.ToString();
            }
            catch (ClientException e)
            {
                result.Success = false;
                result.Message = "系统发生异常";
                result.ReturnData = e.ToString();
            }

            return result;

        }

        /// <summary>
        /// 查看发送详情
        /// </summary>
        /// <param name="phoneNumber">手机号</param>
        /// <param name="sendDate">发送日期 支持查询最近30天的记录</param>
        /// <param name="bizId">选填, 发送回执ID, 即发送流水号</param>
        /// <param name="currentPage">必填, 页码</param>
        /// <param name="pageSize">必填, 页大小</param>
        /// <returns></returns>
        public ApiResult QuerySendDetails(string phoneNumber, DateTime sendDate, string bizId = null, int currentPage = 1, int pageSize = 20)
        {
            ApiResult result = new ApiResult(true);
            result.HelpUrl = "https://help.aliyun.com/document_detail/102352.html?spm=a2c4g.11186623.6.622.7215202aPoXaCz";

            IAcsClient client = new DefaultAcsClient(DefaultProfile.GetProfile(RegionId, this.AccessKeyId, Secret));
            CommonRequest request = new CommonRequest();

            request.Method = MethodType.POST;
            request.Domain = "dysmsapi.aliyuncs.com";
            request.Version = "2017-05-25";
            request.Action = "QuerySendDetails";
            request.QueryParameters.Add("PhoneNumber", phoneNumber);
            // The send date is formatted as an eight-digit year, month and day, and the time of
            // day is dropped.
            request.QueryParameters.Add("SendDate", sendDate.ToString("yyyyMMdd"));
            // Page size and page number are sent as decimal text; the defaults are 20 and 1.
            request.QueryParameters.Add("PageSize", pageSize.ToString());
            request.QueryParameters.Add("CurrentPage", currentPage.ToString());
            // Unlike the optional parameters of Send, BizId is skipped when it is empty as well as
            // when it is null.
            if (!string.IsNullOrEmpty(bizId))
            {
                request.QueryParameters.Add("BizId", bizId);

            }

            try
            {
                CommonResponse response = client.GetCommonResponse(request);
                result.Success = true;
                result.Message = "API接口调用成功";
                result.ReturnData = response.Data;
                var js = result.ReturnJson;
                result.ReturnMessage = js.Get<string>("Message");
                result.ReturnCode = js.Get<string>("Code").ToUpper();
                result.ReturnSuccess = result.ReturnCode == "OK";
            }
            catch (ServerException e)
            {
                result.Success = false;
                result.Message = "系统发生异常";
                result.ReturnData = e.ToString();
            }
            catch (ClientException e)
            {
                result.Success = false;
                result.Message = "系统发生异常";
                result.ReturnData = e.ToString();
            }

            return result;
        }

        #endregion
    }
}
