/*
 * Wraps one received request argument with its name, whether it was present, and an optional
 * IArgumentRule that supplies a default value and validation. ConvertTo parses strings into
 * JsonObject or JsonObject[] through JsonHelper with web defaults. For any other target it uses
 * the ConvertTo extension, with the rule's default as fallback. Conversion and ToString submit an
 * ExceptionHook warning when no rule is defined, and Check submits one when the rule is null.
 * Conversion exceptions are caught and reported through a hook.
 */
using System;
using System.Text.Json;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.WebApi.Core;

public class ArgumentValue
{
    private object? _value;

    /// <summary>
    /// 参数的名称
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// 参数验证器
    /// </summary>
    public IArgumentRule ArgumentRule { get; private set; }

    /// <summary>
    /// 是否存在该参数
    /// </summary>
    public bool Exist { get; private set; }

    /// <summary>
    /// 是否设置了参数规则
    /// </summary>
    public bool IsDefined => ArgumentRule != null;

    /// <summary>
    /// 默认值
    /// </summary>
    public object? DefaultValue
    {
        get
        {
            if (ArgumentRule != null)
            {
                return ArgumentRule.DefaultValue;
            }
            return null;
        }
    }

    public ArgumentValue(string name, object? value, bool exist, IArgumentRule rule)
    {
        _value       = value;
        Name         = name;
        Exist        = exist;
        ArgumentRule = rule;
    }

    /// <summary>
    /// 将接收到的参数数据转换为指定类型的数据。
    /// </summary>
    /// <param name="targetType">类型</param>
    /// <returns>转换结果</returns>
    public object? ConvertTo(Type targetType)
    {
        if (!IsDefined)
        {
            _ = new ExceptionHook<MetaCodes>(MetaCodes.W3000, Name).Submit();
        }

        // JSON strings are parsed with JsonSerializerDefaults.Web, which means camelCase names and
        // case-insensitive matching. Non-string values and other target types fall through to the
        // general converter.
        if (_value is string && targetType == typeof(JsonObject))
        {
            return JsonHelper.FormatJsonString<JsonObject>(_value.ToString()!, JsonSerializerDefaults.Web);
        }

        if (_value is string && targetType == typeof(JsonObject[]))
        {
            return JsonHelper.FormatJsonString<JsonObject[]>(_value.ToString()!, JsonSerializerDefaults.Web);
        }

        object? r = null;
        try
        {
            // If conversion throws, the hook receives the name, the raw value ("null" when
            // absent), the target type and the exception text, and r stays null.
            r = _value.ConvertTo(targetType, DefaultValue);
        }
        catch (System.Exception ex)
        {
            _ = new ExceptionHook<MetaCodes>(MetaCodes.W3011, Name, _value == null ? "null" : _value!.ToString()!, targetType.FullName!, ex.ToString()).Submit();
        }

        return r;
    }


    /// <summary>
    /// 将接收到的参数数据转换为指定类型的数据。
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    /// <returns>转换结果</returns>
    public T? ConvertTo<T>()
    {
        if (!IsDefined)
        {
            _ = new ExceptionHook<MetaCodes>(MetaCodes.W3000, Name).Submit();
        }

        if (_value is string)
        {
            var tmpTargetType = typeof(T);
            if (tmpTargetType == typeof(JsonObject) || tmpTargetType == typeof(JsonObject[]))
            {
                return JsonHelper.FormatJsonString<T>((_value as string)!, JsonSerializerDefaults.Web);
            }
        }

        var r = default(T?);
        try
        {
            // The rule's default is first converted to T so it can act as a typed fallback.
            // Without a rule or with a null default, default(T) is used instead, for example 0 for
            // int.
            var fallback = DefaultValue != null ? DefaultValue.ConvertTo(default(T)) : default(T);
            r = _value.ConvertTo(fallback);
        }
        catch (System.Exception ex)
        {
            _ = new ExceptionHook<MetaCodes>(MetaCodes.W3011, Name, _value == null ? "null" : _value!.ToString()!, typeof(T).FullName!, ex.ToString()).Submit();
        }

        return r;
    }

    /// <summary>
    /// 验证当前参数是否有效
    /// </summary>
    /// <returns>验证的结果</returns>
    public ArgumentCheckResult Check()
    {
        if (ArgumentRule == null)
        {
            _ = new ExceptionHook<MetaCodes>(MetaCodes.W1010, Name).Submit();
        }

        // Validation is left entirely to the rule, which builds the ArgumentCheckResult from the
        // raw value.
        return ArgumentRule!.Validate(_value);
    }


    public override string ToString()
    {
        if (!IsDefined)
        {
            _ = new ExceptionHook<MetaCodes>(MetaCodes.W3000, Name).Submit();
        }

        // A missing value renders as an empty string rather than "null".
        if (_value != null)
            return _value.ToString()!;
        return "";
    }
}
