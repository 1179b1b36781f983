/*
 * Sends and queries SMS through the Aliyun Dysms API with the Aliyun SDK's CommonRequest, using
 * credentials and a region fixed at construction. Each public call builds a fresh profile and
 * client and fills a POST request for one action (SendSms, SendBatchSms or QuerySendDetails)
 * against the same domain and API version. It then wraps the outcome in an ApiResult. Success
 * records that the call completed, while ReturnSuccess separately records whether the service's
 * Code equals OK. The phone-list BatchSend overload expands each number into an SmsData that
 * shares the same template parameters, then hands off to the SmsData overload.
 */
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder;
using System;
using System.Collections.Generic;
using System.Text;

namespace Torlador.Ladder.Aliyun.Services
{
    public class SmsService : BaseService
    {
        public string AccessKeyId { get; private set; }
        public string Secret { get; private set; }
        public string RegionId { get; private set; }

        public override ServiceProxcy Proxcy => ServiceProxcy.None;

        /// <summary>
        /// regionId defaults to "default"; within this class only the constructor sets these
        /// values, and every call reads them again.
        /// </summary>
        public SmsService(string accessKeyId, string secret, string regionId = "default") : base(false)
        {
            this.AccessKeyId = accessKeyId;
            this.Secret = secret;
            this.RegionId = regionId;
        }

        /// <summary>
        /// 向指定的手机号发送短信
        /// </summary>
        /// <param name="phoneNumbers">需要发送的手机号码，多个英文逗号隔开</param>
        /// <param name="templateCode">短信模板code</param>
        /// <param name="signName">短信签名</param>
        /// <param name="templateParam">变量的值，是一个JO对象</param>
        /// <param name="outId">外部流水扩展字段</param>
        /// <param name="smsUpExtendCode">上行短信扩展码</param>
        /// <returns></returns>
        public ApiResult Send(string phoneNumbers, string templateCode, string signName, object templateParam, string outId = null, string smsUpExtendCode = null)
        {
            ApiResult result = new ApiResult(true);
            result.HelpUrl = "https://help.aliyun.com/document_detail/101414.html?spm=a2c4g.11186623.2.11.3b583e2c2e8UaN&tdsourcetag=s_pcqq_aiomsg";

            // A new profile and client are built on each call, and nothing is cached between
            // calls.
            IClientProfile profile = DefaultProfile.GetProfile(this.RegionId, this.AccessKeyId, this.Secret);
            IAcsClient client = new DefaultAcsClient(profile);
            CommonRequest request = new CommonRequest();
            request.Method = MethodType.POST;
            // All three actions use this domain and API version; only Action and the parameters
            // differ.
            request.Domain = "dysmsapi.aliyuncs.com";
            request.Version = "2017-05-25";
            request.Action = "SendSms";

            request.QueryParameters.Add("PhoneNumbers", phoneNumbers);
            request.QueryParameters.Add("TemplateCode", templateCode);
            request.QueryParameters.Add("SignName", signName);
            // templateParam is sent as its ToString() text, so that text must be the JSON the
            // template expects; a null templateParam throws NullReferenceException here.
            request.QueryParameters.Add("TemplateParam", templateParam.ToString());
            // Optional parameters are added only when non-null, so an empty string is still sent.
            if (smsUpExtendCode != null)
            {
                request.QueryParameters.Add("SmsUpExtendCode", smsUpExtendCode);
            }
            if (outId != null)
            {
                request.QueryParameters.Add("OutId", outId);
            }

            try
            {
                CommonResponse response = client.GetCommonResponse(request);
                //确保API接口的返回正确
                result.Success = true;
                result.Message = "API接口调用成功";
                result.ReturnData = response.Data;
                JsonObject joRet = result.ReturnJson;
                result.ReturnMessage = joRet.Get<String>("Message");
                // Code is upper-cased before the comparison, so any casing of OK sets
                // ReturnSuccess.
                result.ReturnCode = joRet.Get<String>("Code").ToUpper();
                // A completed call whose Code is not OK leaves Success true and ReturnSuccess
                // false.
                result.ReturnSuccess = (result.ReturnCode == "OK");
            }
            catch (ServerException e)
            {
                // The SDK's ServerException and ClientException become a failed result with the
                // exception text in ReturnData; other exception types reach the caller.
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
        /// 批量向指定的手机号发送同一个短信
        /// </summary>
        /// <param name="templateCode">短信模板code</param>
        /// <param name="signName">短信签名</param>
        /// <param name="templateParam">变量的值，是一个JO对象</param>
        /// <param name="phoneNumbers">需要发送的手机号码，多个英文逗号隔开</param>
        /// <returns></returns>
        public ApiResult BatchSend(string templateCode, string signName, object templateParam, params string[] phoneNumbers)
        {
            // Every number gets the same templateParam object.
            List<SmsData> list = new List<SmsData>();
            foreach (string phoneNumber in phoneNumbers)
            {
                list.Add(new SmsData()
                {
                    PhoneNumber = phoneNumber,
                    TemplateParam = templateParam
                });
            }
            // An empty phone list becomes an empty array, which the overload below rejects with a
            // failed result.
            return BatchSend(templateCode, signName, list.ToArray());
        }

        /// <summary>
        /// 批量发送短信，每个接收的的手机号可以发送不同内容
        /// </summary>
        /// <param name="templateCode">短信模板code</param>
        /// <param name="signName">短信签名</param>
        /// <param name="list">接受手机与对应的消息内容列表</param>
        /// <returns></returns>
        public ApiResult BatchSend(string templateCode, string signName, params SmsData[] list)
        {
            ApiResult result = new ApiResult(true);
            result.HelpUrl = "https://help.aliyun.com/document_detail/102364.html?spm=a2c4g.11186623.6.615.13a956e06JOD5Q";

            // The empty list is rejected before any client is created, so no request is sent.
            if (list.Length == 0)
            {
                result.Success = false;
                result.Message = "要发送的对象为空";
                return result;
            }

            IClientProfile profile = DefaultProfile.GetProfile(this.RegionId, this.AccessKeyId, this.Secret);
            IAcsClient client = new DefaultAcsClient(profile);
            CommonRequest request = new CommonRequest();
            request.Method = MethodType.POST;
            request.Domain = "dysmsapi.aliyuncs.com";
            request.Version = "2017-05-25";
            request.Action = "SendBatchSms";

            StringBuilder tel = new StringBuilder();
            StringBuilder param = new StringBuilder();
            StringBuilder sign = new StringBuilder();

            // first turns true after the first item, so commas separate the entries and none comes
            // before the first.
            bool first = false;
            foreach (SmsData sd in list)
            {
                if (first)
                {
                    tel.Append(",");
                    param.Append(",");
                    sign.Append(",");
                }
                // Example: items A and B with params {"a":1} and {"a":2} give ["A","B"],
                // [{"a":1},{"a":2}] and signName repeated twice, keeping the three arrays aligned
                // by index.
                tel.Append("\"" + sd.PhoneNumber + "\"");
                // TemplateParam is inserted without quotes, so its ToString() must already be
                // JSON, while numbers and the signature are wrapped in quotes.
                param.Append(sd.TemplateParam.ToString());
                sign.Append("\"" + signName + "\"");
                first = true;
            }

            // Each builder is wrapped in brackets to form a JSON array string.
            request.QueryParameters.Add("PhoneNumberJson", "[" + tel.ToString() + "]");
            request.QueryParameters.Add("SignNameJson", "[" + sign.ToString() + "]");
            request.QueryParameters.Add("TemplateParamJson", "[" + param.ToString() + "]");
            // A single TemplateCode applies to every recipient.
            request.QueryParameters.Add("TemplateCode", templateCode);

            try
            {
                CommonResponse response = client.GetCommonResponse(request);
                //确保API接口的返回正确
                result.Success = true;
                result.Message = "API接口调用成功";
                result.ReturnData = response.Data;
                JsonObject joRet = result.ReturnJson;
                result.ReturnMessage = joRet.Get<String>("Message");
                result.ReturnCode = joRet.Get<String>("Code").ToUpper();
                result.ReturnSuccess = (result.ReturnCode == "OK");
            }
            catch (ServerException e)
            {
                // Exceptions are handled the same way as in Send.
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
        /// 查询指定手机与日期的短信记录
        /// </summary>
        /// <param name="phoneNumber">要查询的手机号码</param>
        /// <param name="sendDate">要查询的短信发送日期，只支持查询30天内日期</param>
        /// <param name="bizId">发送回执ID(选填)</param>
        /// <param name="currentPage">当前页数，超值50时只取前50条</param>
        /// <param name="pageSize">每页条数，不要超过50</param>
        /// <returns></returns>
        public ApiResult QuerySendDetails(string phoneNumber, DateTime sendDate, string bizId = null, int currentPage = 1, int pageSize = 20)
        {
            ApiResult result = new ApiResult(true);
            result.HelpUrl = "https://help.aliyun.com/document_detail/102352.html?spm=a2c4g.11186623.6.622.7215202aPoXaCz";

            IClientProfile profile = DefaultProfile.GetProfile(this.RegionId, this.AccessKeyId, this.Secret);
            IAcsClient client = new DefaultAcsClient(profile);
            CommonRequest request = new CommonRequest();
            request.Method = MethodType.POST;
            request.Domain = "dysmsapi.aliyuncs.com";
            request.Version = "2017-05-25";
            request.Action = "QuerySendDetails";

            request.QueryParameters.Add("PhoneNumber", phoneNumber);
            // SendDate goes out as an eight-digit yyyyMMdd string, so the time of day is dropped.
            request.QueryParameters.Add("SendDate", sendDate.ToString("yyyyMMdd"));
            // pageSize and currentPage are passed through without range checks.
            request.QueryParameters.Add("PageSize", pageSize.ToString());
            request.QueryParameters.Add("CurrentPage", currentPage.ToString());

            // BizId is sent only when non-empty, whereas Send's optional fields are checked only
            // against null.
            if (!string.IsNullOrEmpty(bizId))
            {
                request.QueryParameters.Add("BizId", bizId);
            }

            try
            {
                CommonResponse response = client.GetCommonResponse(request);
                //确保API接口的返回正确
                result.Success = true;
                result.Message = "API接口调用成功";
                result.ReturnData = response.Data;
                JsonObject joRet = result.ReturnJson;
                result.ReturnMessage = joRet.Get<String>("Message");
                result.ReturnCode = joRet.Get<String>("Code").ToUpper();
                result.ReturnSuccess = (result.ReturnCode == "OK");
            }
            catch (ServerException e)
            {
                // Exceptions are handled the same way as in Send.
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
        /// 单次短信信息
        /// </summary>
        public struct SmsData
        {
            //手机号码
            public string PhoneNumber;
            //发送消息内容
            public object TemplateParam;
        }


        /// <summary>
        /// 获取一个监控对象，然后进行一些系列监控
        /// </summary>
        /// <returns></returns>
        public override object GetMonitorInfo()
        {
            // No monitoring object is provided.
            return null;
        }
    }
}
