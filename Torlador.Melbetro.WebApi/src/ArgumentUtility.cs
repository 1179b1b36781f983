/*
 * A single validation routine shared by both argument rule attributes. It gathers every failing
 * check into one ArgumentCheckResult instead of stopping at the first, so one value can carry
 * several errors. A null value gets at most the required-value error. Otherwise String and Decimal
 * rules get range checks, other value types get none, and any regular expression is applied last.
 */
using Torlador.Melbetro.Core;
using System;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.Helpers;
using ValueType = Torlador.Melbetro.Core.ValueType;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 参数验证工具类
    /// </summary>
    internal static class ArgumentUtility
    {
        /// <summary>
        /// 依据规则验证数据
        /// </summary>
        /// <param name="rule">规则</param>
        /// <param name="value">要验证的值</param>
        /// <returns></returns>
        public static ArgumentCheckResult ValidateArgument(IArgumentRule rule, object value)
        {
            // One result object collects every error added below.
            ArgumentCheckResult result = new ArgumentCheckResult();

            // A null value with NotEmpty set records the missing-value error; with NotEmpty
            // cleared, null passes.
            if (value == null)
            {
                if (rule.NotEmpty)
                    result.AddError(MetaCodes.W3003, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")");
            }

            // Null returns here, so every later check can call value.ToString().
            if (value == null)
            {
                return result;
            }

            double minV = rule.Min;
            double maxV = rule.Max;

            switch (rule.ValueType)
            {
                case ValueType.String:
                    // A pair of zeros means no limit, and any other pair is checked. So Min 0 and
                    // Max 0 skip the length check, while Min 0 and Max 10 apply it.
                    if (minV != maxV || minV != 0)
                    {
                        // An inverted range is reported, but checking goes on. With Min 5 and Max
                        // 3, a 4-character value also gets both the minimum and the maximum length
                        // errors.
                        if (minV > maxV)
                        {
                            result.AddError(MetaCodes.W3100, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")", maxV.ToString(), minV.ToString());
                        }
                        // Length is measured after trimming, so "  ab  " counts as 2 characters.
                        string strValue = value.ToString().Trim();

                        if (strValue.Length < minV)
                        {
                            result.AddError(MetaCodes.W3004, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")", minV.ToString());
                        }
                        if (strValue.Length > maxV)
                        {
                            result.AddError(MetaCodes.W3005, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")", maxV.ToString());
                        }
                    }

                    break;
                case ValueType.Decimal:

                    // The same zero/zero rule as for strings decides whether a numeric range is
                    // checked.
                    if (minV != maxV || minV != 0)
                    {
                        if (minV > maxV)
                        {
                            result.AddError(MetaCodes.W3100, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")", maxV.ToString(), minV.ToString());
                        }
                        double numberValue = 0;

                        // The value is parsed from its string form with double.TryParse, so boxed
                        // numbers and numeric strings are handled alike. Text that does not parse
                        // gets the not-a-number error in place of range errors.
                        if (double.TryParse(value == null ? "0" : value.ToString(), out numberValue))
                        {
                            if (numberValue < minV)
                            {
                                result.AddError(MetaCodes.W3007, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")", minV.ToString());
                            }
                            if (numberValue > maxV)
                            {
                                result.AddError(MetaCodes.W3008, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")", maxV.ToString());
                            }
                        }
                        else
                        {
                            result.AddError(MetaCodes.W3006, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")", (value != null ? value.ToString() : null));
                        }
                    }
                    break;
                // The remaining value types get no type-specific checks here.
                case ValueType.Enum:
                    break;
                case ValueType.Json:
                    break;
                case ValueType.JsonArray:
                    break;
                case ValueType.Array:
                    break;
                case ValueType.File:
                    break;
                case ValueType.FileArray:
                    break;
            }

            // The pattern check runs for any value type whose rule has a non-empty expression, and
            // it tests value.ToString().
            if (!string.IsNullOrEmpty(rule.RegularExpress))
            {
                if (!RegularExpressionsHelper.Validate(value == null ? "" : value.ToString(), rule.RegularExpress))
                    result.AddError(MetaCodes.W3001, rule.ArgumentNameCN + "(" + rule.ArgumentName + ")", value != null ? value.ToString() : null);
            }

            switch (rule.Filter)
            {
                case ValueFilterLevel.None:
                    break;
                case ValueFilterLevel.Sql:
                    break;
                case ValueFilterLevel.Javascript:
                    break;
            }

            // Returned whether or not any errors were added.
            return result;
        }
    }
}
