/*
 * Describes available languages: an attribute stores a language's code, native name and API code
 * on a method, and LanguageInfo pairs the same three values with a translation dictionary built on
 * first use.
 */
using System.Collections.Concurrent;

namespace GenshinImpactMonitor.Services;

/// <summary>
/// 语言元数据属性。
/// 标记在语言字符串的赋值方法上。
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public sealed class LanguageDefinitionAttribute : Attribute
{
    public LanguageDefinitionAttribute(string code, string nativeName, string apiLangCode)
    {
        Code = code;
        NativeName = nativeName;
        ApiLangCode = apiLangCode;
    }

    public string Code { get; }
    public string NativeName { get; }
    public string ApiLangCode { get; }
}

/// <summary>
/// 语言运行时条目。
/// <para>
/// Strings 通过 Lazy 延迟初始化：首次访问时才调用工厂方法生成字典。
/// </para>
/// </summary>
public sealed class LanguageInfo
{
    private readonly Lazy<IReadOnlyDictionary<string, string>> _strings;

    public LanguageInfo(
        string code, string nativeName, string apiLangCode,
        Func<IReadOnlyDictionary<string, string>> stringsFactory)
    {
        // ExecutionAndPublication runs the factory at most once even under concurrent first
        // access; if the factory throws, that exception is cached and rethrown on each access.
        _strings = new Lazy<IReadOnlyDictionary<string, string>>(
            stringsFactory, LazyThreadSafetyMode.ExecutionAndPublication);

        Code = code;
        NativeName = nativeName;
        ApiLangCode = apiLangCode;
    }

    public string Code { get; }
    public string NativeName { get; }
    public string ApiLangCode { get; }

    /// <summary>翻译字典，首次访问时才计算（Lazy）。</summary>
    public IReadOnlyDictionary<string, string> Strings => _strings.Value;
}
