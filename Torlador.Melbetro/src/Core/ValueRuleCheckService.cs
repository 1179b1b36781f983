/*
 * Checks one value against a rule in three stages: emptiness, then a numeric range or trimmed
 * string length chosen by the value's base data type, then an optional regular expression. It
 * returns a ValueRuleCheckResult with a success flag and the message of the last check that
 * failed.
 */
using System.Text.RegularExpressions;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Extensions;
using System;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 数据值验证
    /// </summary>
    public class ValueRuleCheckService : BaseService, IValueRuleCheckService
    {
        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo()
        {
            return new Core.MonitorInfo(this);
        }
        /// <summary>
        /// One shared instance is used, and Validate keeps no state between calls.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public ValueRuleCheckService() : base(false)
        {
        }

        public IValueRuleCheckResult Validate(IValueRule rule, object value)
        {
            var success = true;
            var msg = "";
            // A null value fails only when NotEmpty is set; otherwise it passes with a default
            // result and no further checks run. Whitespace-only text counts as empty only under
            // NotEmpty.
            if (value == null || (rule.NotEmpty && string.IsNullOrWhiteSpace(value.ToString())))
            {
                if (rule.NotEmpty)
                {
                    msg = "值不允许为空";
                    success = false;
                    return new ValueRuleCheckResult(success, msg);
                }
                return new ValueRuleCheckResult();
            }
            var dtype = DataTypeConverter.GetBaseDataType(value.GetType());
            switch (dtype)
            {
                case  BaseDataType.Int:
                case  BaseDataType.Numeric:
                    double num = 0;
                    // Parses the text form so the range test compares numbers. With Min 1 and Max
                    // 10, the value 12 fails with the upper-bound message.
                    if (double.TryParse(value.ToString(), out num))
                    {
                        if (num < rule.Min)
                        {
                            msg = $"值不得小于：{rule.Min}";
                            success = false;
                        }
                        if (num > rule.Max)
                        {
                            msg = $"值不得大于：{rule.Max}";
                            success = false;
                        }
                    }
                    else
                    {
                        msg = $"（{value}）不是有效数值";
                        success = false;
                    }
                    break;
                case  BaseDataType.String:
                    // Length is measured after trimming. With Max 5, "  abcdef " has length 6 and
                    // fails.
                    string val = value.ToString().Trim();
                    if (val.Length < rule.Min)
                    {
                        msg = $"长度不得小于：{rule.Min}";
                        success = false;
                    }
                    if (val.Length > rule.Max)
                    {
                        msg = $"长度不得大于：{rule.Max}";
                        success = false;
                    }
                    break;
                // Other data types skip the range checks and go straight to the pattern test.
                default:
                    break;
            }
            // The pattern runs on the untrimmed text and ignores case. It succeeds if it matches
            // anywhere in the text unless the pattern is anchored. A failure here overwrites any
            // earlier message.
            if (!string.IsNullOrEmpty(rule.RegularExpress) && !Regex.Match(value.ToString(), rule.RegularExpress, RegexOptions.IgnoreCase).Success)
            {
                msg = $"值（{value}）不符合规则约束（正则表达式）";
                success = false;
            }
            return new ValueRuleCheckResult(success, msg);
        }
    }

    public class ValueRuleCheckResult : IValueRuleCheckResult
    {
        /// <summary>
        /// A default result means success with an empty message.
        /// </summary>
        public ValueRuleCheckResult() : this(true, "")
        {
        }
        public bool Success { get; set; } = true;
        public string Message { get; set; } = "";
        public ValueRuleCheckResult(bool success, string msg)
        {
            this.Success = success;
            this.Message = msg;
        }
    }
}
