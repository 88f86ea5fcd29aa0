/*
 * Supplies every user-visible string of the app from per-language key/value tables and decides
 * which table is active. When the type is initialized, reflection collects each static
 * parameterless method that carries LanguageDefinitionAttribute into a case-insensitive map from
 * language code to LanguageInfo, and SupportedLanguages is a sorted snapshot of that map. Apply
 * sets the shared CurrentMode and CurrentLanguage, and every later lookup reads CurrentLanguage,
 * so Apply has to run before text is built if the chosen language is to appear. Get resolves a key
 * through the current table, then the English table, then returns the key itself. Format passes
 * that text through invariant-culture string.Format, and the many properties and helpers are thin
 * wrappers or composers over these two.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GenshinImpactMonitor.Models;

namespace GenshinImpactMonitor.Services;

/// <summary>
/// Normalized key:
/// - <see cref="AppTitle"/> — window title ("Genshin Impact Monitor")
/// - <see cref="LoginWindowTitle"/> — login window title; the literal "HoYoLAB" is preserved in all languages
/// - Tray menu items use the "Tray" prefix (TrayLogin, TrayServerSubmenu, TrayThemeSubmenu, TrayRefreshNow, TrayExit, …)
/// - To add a new language: simply add a method returning Dictionary&lt;string,string&gt; marked
///   with [LanguageDefinition("code","Native Name","HoYoLAB API lang code")]. The method is
///   discovered automatically at runtime via reflection; no changes to this file are required.
///   *** HOW TO TRANSLATE: Replace ONLY the string values (YYY) inside the double quotes.
///   DO NOT modify keys (XXX), escape sequences (\n, \"), or format placeholders ({0}, {1})! ***
/// Keys are case-sensitive.
/// </summary>
public static class L
{
    /// <summary>Discovers language providers by scanning self type using Reflection API (Zero hard-code binding).</summary>
    private static Dictionary<string, LanguageInfo> DiscoverLanguages()
    {
        // Codes are compared case-insensitively, so lookups for "RU" and "ru" reach the same
        // entry. Because of the lowercasing further down, every stored key is also lowercase,
        // which keeps CurrentMode and CurrentLanguage in one consistent form.
        var result = new Dictionary<string, LanguageInfo>(StringComparer.OrdinalIgnoreCase);
        // The scan covers public and non-public static methods of L, which is how the private
        // CreateEn, CreateRu and CreateUk tables are found even though nothing calls them
        // directly. Instance methods are not searched, so a provider method must be static to be
        // discovered.
        foreach (var method in typeof(L).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
        {
            // A method without the attribute is ignored whatever its signature. The attribute
            // alone marks a method as a language provider and supplies its code, native name and
            // API language code.
            var attr = method.GetCustomAttribute<LanguageDefinitionAttribute>();
            // A provider must take no parameters and return a type assignable to
            // IReadOnlyDictionary<string, string>; Dictionary<string, string> qualifies. A method
            // that fails either test is skipped silently and raises nothing, so a wrong signature
            // only means that language never appears in SupportedLanguages and is never selected.
            if (attr == null || method.GetParameters().Length != 0 ||
                !typeof(IReadOnlyDictionary<string, string>).IsAssignableFrom(method.ReturnType))
                continue;

            // The delegate is bound to the method itself, so no table is built at this point;
            // LanguageInfo receives a factory. Binding a method that returns Dictionary to a Func
            // that returns IReadOnlyDictionary works because a delegate may target a method whose
            // return type is a more derived reference type.
            var func = (Func<IReadOnlyDictionary<string, string>>)Delegate.CreateDelegate(typeof(Func<IReadOnlyDictionary<string, string>>), method);
            // Trimming and lowercasing make " RU " and "ru" the same code. For example, an
            // attribute code of "Uk" is stored and later reported as "uk".
            var code = attr.Code.Trim().ToLowerInvariant();
            // Assigning through the indexer means two providers that declare the same code do not
            // throw. The provider visited later replaces the earlier one, and reflection does not
            // guarantee an order of methods, so codes must be unique for the result to be
            // predictable.
            result[code] = new LanguageInfo(code, attr.NativeName, attr.ApiLangCode, func);
        }
        // The map can be empty if no method qualifies. In that case Get returns the key names
        // themselves, ApiLangCode returns "en-us", and SupportedLanguages is an empty list.
        return result;
    }

    /// <summary>
    /// Static field initializers run in textual order, so this field must stay above
    /// SupportedLanguages, whose initializer reads it. If it were placed below, it would still be
    /// null when the list is built and type initialization would fail. Nothing in L modifies the
    /// map after discovery, so adding a language only needs a new provider method.
    /// </summary>
    private static readonly Dictionary<string, LanguageInfo> Languages = DiscoverLanguages();

    /// <summary>Supported languages sorted alphabetically by native name, built dynamically.</summary>
    public static IReadOnlyList<LanguageInfo> SupportedLanguages { get; } =
        Languages.Values.OrderBy(l => l.NativeName, StringComparer.OrdinalIgnoreCase).ToList();

    /// <summary>
    /// Holds the user's choice rather than the language being shown: "System" means follow the OS
    /// language, and anything else is a code from Languages. Until Apply runs the mode is "System"
    /// while CurrentLanguage is "en", so loading the class alone does not detect the OS language.
    /// </summary>
    public static string CurrentMode { get; private set; } = "System"; // "System" or language code

    /// <summary>
    /// Holds a code taken from DetectSystemLanguage or TryResolveLanguageCode, or the literal "en".
    /// Get and ApiLangCode read it on every call, so a change here switches all later text at once.
    /// ApiLangCode maps it through the attribute values: "ru" gives "ru-ru", "uk" and "en" give
    /// "en-us".
    /// </summary>
    public static string CurrentLanguage { get; private set; } = "en"; // Resolved language code

    /// <summary>HoYoLAB API language code for the player's current UI language, or "en-us" for unknown languages.</summary>
    public static string ApiLangCode =>
        Languages.TryGetValue(CurrentLanguage, out var info) ? info.ApiLangCode : "en-us";

    /// <summary>Configures UI mode and resolution. Falls back to "en" on invalid input.</summary>
    public static void Apply(string? mode)
    {
        // Null becomes "system"; any other input is trimmed and lowercased before it is matched.
        // For example, " RU-ru " becomes "ru-ru". An empty string is not null, so it stays "" and
        // goes to the else branch, where it fails to resolve and ends up as System with English
        // text.
        var normalized = mode?.Trim().ToLowerInvariant() ?? "system";
        // Only the word "system" selects detection, in any letter case and with surrounding spaces
        // allowed, because of the trim and lowercase above.
        if (normalized == "system")
        {
            CurrentMode = "System";
            // Detection runs at the moment Apply is called. A later change of the OS language is
            // not noticed until Apply runs again.
            CurrentLanguage = DetectSystemLanguage();
        }
        else
        {
            // Example: "ru-ru" is not a key, but the part before its hyphen is, so resolvedCode
            // becomes "ru" and the branch below runs.
            if (TryResolveLanguageCode(normalized, out var resolvedCode))
            {
                // The resolved code, not the raw input, is stored as the mode. So "ru-RU" is
                // remembered as "ru", and CurrentMode and CurrentLanguage hold the same value in
                // this branch.
                CurrentMode = resolvedCode;
                CurrentLanguage = resolvedCode;
            }
            else
            {
                // An unknown code such as "de" does not fall back to the OS language. The mode
                // goes back to "System" while the text is set to English, so the two properties
                // differ until the next Apply call.
                CurrentMode = "System";
                CurrentLanguage = "en";
            }
        }
    }

    /// <summary>
    /// Returns a code that exists in Languages, or "en". Any exception from the culture APIs is
    /// turned into "en", so this method does not throw. It reads the OS state on each call and
    /// changes no field, so it can preview the system language without touching the current
    /// selection.
    /// </summary>
    public static string DetectSystemLanguage()
    {
        try
        {
            // Refreshes cached culture-related information before the UI culture name is read, so
            // a value cached earlier in the process is not reused unchanged.
            CultureInfo.CurrentUICulture.ClearCachedData();
            // The full culture name is tried first, so a table registered under a region-specific
            // code would take priority over its neutral parent. Example: "uk-UA" becomes "uk-ua",
            // which is not a key here, so the check below decides.
            var uiCulture = CultureInfo.CurrentUICulture.Name.ToLowerInvariant();
            if (Languages.ContainsKey(uiCulture)) return uiCulture;

            // Falls back to the two-letter ISO language: "uk-UA" yields "uk" and "ru-RU" yields
            // "ru", both of which are keys. For the invariant culture the name is empty and the
            // two-letter value is not a registered code, so the method ends at "en".
            var neutral = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
            if (Languages.ContainsKey(neutral)) return neutral;

            // Any OS language that has no table of its own, such as German, ends here with
            // English.
            return "en";
        }
        catch
        {
            // The catch-all keeps a failed culture lookup from breaking Apply, which calls this
            // method without a handler of its own.
            return "en";
        }
    }

    /// <summary>
    /// Tries an exact match, then the part before the first hyphen. resolvedCode is rawCode or a
    /// prefix of it, copied as given, so Apply lowercases first to keep CurrentMode in the same
    /// form as the stored keys. On failure the result is false and Apply ignores the out value.
    /// </summary>
    private static bool TryResolveLanguageCode(string rawCode, out string resolvedCode)
    {
        if (Languages.ContainsKey(rawCode))
        {
            resolvedCode = rawCode;
            return true;
        }

        // Only the first hyphen counts: "zh-hant-tw" is reduced to "zh", not "zh-hant".
        var hyphenIndex = rawCode.IndexOf('-');
        // A hyphen at position 0, as in "-ru", leaves no parent, so resolution fails. With no
        // hyphen, IndexOf returns -1 and this block is skipped.
        if (hyphenIndex > 0)
        {
            var parent = rawCode.Substring(0, hyphenIndex);
            if (Languages.ContainsKey(parent))
            {
                resolvedCode = parent;
                return true;
            }
        }

        // C# requires an out parameter to be assigned on every path, so "en" is set here even
        // though the false result tells the caller not to use it.
        resolvedCode = "en";
        return false;
    }

    /// <summary>Get text translation; falls back to English if key is missing in current language.</summary>
    public static string Get(string key)
    {
        // A translation is used only when it exists and is non-empty; an empty string in a table
        // counts as untranslated and falls through. The provider dictionaries are built with
        // StringComparer.Ordinal, so matching inside a table is exact and case-sensitive:
        // "apptitle" does not find "AppTitle".
        if (Languages.TryGetValue(CurrentLanguage, out var table) && 
            table.Strings.TryGetValue(key, out var value) && 
            !string.IsNullOrEmpty(value))
        {
            return value;
        }

        // English is the second source. It is skipped when English is already current, which
        // avoids repeating the same failed lookup. Example: with CurrentLanguage "uk" and a key
        // that exists only in CreateEn, the English text is returned.
        if (!string.Equals(CurrentLanguage, "en", StringComparison.OrdinalIgnoreCase) &&
            Languages.TryGetValue("en", out var enTable) && 
            enTable.Strings.TryGetValue(key, out var enValue) && 
            !string.IsNullOrEmpty(enValue))
        {
            return enValue;
        }

        // Returning the key itself puts an unknown key visibly on screen instead of throwing or
        // showing blank text. For example, Get("NoSuchKey") returns "NoSuchKey".
        return key;
    }

    /// <summary>Get formatted translation passing placeholders.</summary>
    public static string Format(string key, params object[] args)
    {
        // The template comes from Get, so it already has the current-language and English
        // fallbacks. An unknown key yields the key name, which contains no braces and therefore
        // passes through string.Format unchanged.
        var template = Get(key);
        try
        {
            // InvariantCulture keeps number and date output the same whatever the OS settings:
            // "{1:D2}" with 5 gives "05", and "{0:HH:mm}" gives a 24-hour time such as "07:30".
            // Wording that depends on the language must therefore live in the template text.
            // Translations may reorder or repeat placeholders, but their indexes must match the
            // argument order of the calling wrapper.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, template, args);
        }
        catch (FormatException)
        {
            // Only FormatException is caught. A template that has a placeholder index beyond the
            // supplied arguments, or stray braces, is returned raw with its braces visible: "{0}
            // of {2}" with two arguments returns "{0} of {2}". Any other exception reaches the
            // caller.
            return template;
        }
    }

    /// <summary>
    /// Builds a relative day label by comparing calendar days with the local today; the time of day
    /// plays no part.
    /// </summary>
    public static string RelativeDay(DateTime targetDate, bool lowercase = false)
    {
        // Both sides are cut to midnight, so 23:59 tomorrow still gives 1. Subtracting DateTime
        // values ignores Kind, so a UTC value is compared as if it were local time. Example: today
        // 10 March and a target of 12 March 08:00 give 2.
        int diffDays = (targetDate.Date - DateTime.Today).Days;
        // Only 0, 1 and 2 get words. Past dates, and dates three or more days ahead, use the short
        // format of each language: 15 March gives "03/15" in English and "15.03" in Russian. With
        // InvariantCulture the "/" in "MM/dd" is always written as a slash.
        var label = diffDays switch
        {
            0 => Get("DateToday"),
            1 => Get("DateTomorrow"),
            2 => Get("DateInTwoDays"),
            _ => targetDate.ToString(Get("DateShortFormat"), System.Globalization.CultureInfo.InvariantCulture)
        };
        // Lowercasing applies to every branch, the formatted date included, and uses invariant
        // rules. So "Tomorrow" becomes "tomorrow" when the label is placed inside a sentence.
        return lowercase ? label.ToLowerInvariant() : label;
    }

    /// <summary>
    /// Formats a time span. The checks run in order, so a zero or negative span returns before any
    /// unit is chosen, and the hours branch comes before the minutes branches.
    /// </summary>
    public static string Duration(TimeSpan ts, bool includeSeconds = true)
    {
        // Zero and overdue spans are handled the same way, so a negative TimeSpan is shown as "0
        // min" in English with no minus sign.
        if (ts.TotalSeconds <= 0)
            return Get("DurationZeroMinutes");
        // Whole hours come from the truncated TotalHours, so days fold into hours, while Minutes
        // is only the minute part. Example: 1 day 2 h 5 min 40 s gives 26 and 5, shown as "26 h 05
        // min". Seconds are dropped in this branch whatever includeSeconds says.
        if (ts.TotalHours >= 1)
            return Format("DurationHoursMinutes", (int)ts.TotalHours, ts.Minutes);
        // Under an hour with seconds: 4 min 7 s gives "4 min 07 sec". A span of 0.4 s is still
        // positive, so it reaches this line and shows "0 min 00 sec".
        if (includeSeconds)
            return Format("DurationMinutesSeconds", ts.Minutes, ts.Seconds);
        // Without seconds the minutes are truncated but raised to at least 1, so 30 s shows "1
        // min" and 4 min 59 s shows "4 min". In this branch a positive span never reads as zero.
        int displayMin = Math.Max(1, ts.Minutes);
        return Format("DurationMinutes", displayMin);
    }

    /// <summary>
    /// Each wrapper pairs one key with the argument order its templates expect, and a parameter's
    /// position is its placeholder index. ShortDaysHours(2, 5) fills {0} with 2 and {1} with 5,
    /// giving "2 d 5 h" in English and "2 д 5 ч" in Russian.
    /// </summary>
    public static string ShortDaysHours(int days, int hours) => Format("ShortDaysHours", days, hours);

    /// <summary>Abbreviated hours + minutes (for notifications and status doc).</summary>
    public static string ShortHoursMinutes(int hours, int minutes) => Format("ShortHoursMinutes", hours, minutes);

    /// <summary>
    /// Every property calls Get on each read and caches nothing. After Apply switches
    /// CurrentLanguage, the next read returns the new language without reloading anything.
    /// </summary>
    public static string AppTitle => Get("AppTitle");
    /// <summary>
    /// minBuild fills {0} and currentBuild fills {1}. The invariant culture's default integer
    /// format adds no digit grouping, so a build number prints as a plain run of digits.
    /// </summary>
    public static string WindowsBuildUnsupported(int minBuild, int currentBuild) => Format("WindowsBuildUnsupported", minBuild, currentBuild);
    /// <summary>
    /// The title key is a plain lookup; like the other zero-argument properties, it returns the key
    /// name "LoginWindowTitle" if no table has a non-empty value for it.
    /// </summary>
    public static string LoginWindowTitle => Get("LoginWindowTitle");
    public static string LoginPromptHeader => Get("LoginPromptHeader");

    // ==== Tray menu items ====
    public static string TrayLogin => Get("TrayLogin");
    public static string LogoutButton => Get("LogoutButton");
    public static string LogoutConfirmTitle => Get("LogoutConfirmTitle");
    public static string LogoutConfirmText => Get("LogoutConfirmText");

    /// <summary>
    /// NoCharactersOnAccountHint contains "\n" and escaped quotes in every table. These are
    /// ordinary C# escapes, so Get returns a real line break and real quote characters.
    /// </summary>
    public static string AllServers => Get("AllServers");
    public static string NoCharactersOnAccount => Get("NoCharactersOnAccount");
    public static string NoCharactersOnAccountHint => Get("NoCharactersOnAccountHint");
    public static string NoCharactersOnServer => Get("NoCharactersOnServer");

    /// <summary>
    /// These three take no arguments and go through Get only. ApiErrorCode and NetworkError further
    /// down are the variants that insert a code or message through Format.
    /// </summary>
    public static string ApiErrorFallback => Get("ApiErrorFallback");
    public static string ApiCaptchaHint => Get("ApiCaptchaHint");
    public static string ApiCookieExpiredHint => Get("ApiCookieExpiredHint");

// ==== Settings / auth block ====
    public static string SettingsAuthHeader => Get("SettingsAuthHeader");
    /// <summary>
    /// Connected and not-connected texts are separate keys, and this class keeps no sign-in state,
    /// so the caller picks which one to read.
    /// </summary>
    public static string SettingsAuthConnected => Get("SettingsAuthConnected");
    public static string SettingsAuthNotConnected => Get("SettingsAuthNotConnected");
    public static string SettingsManualToggleShow => Get("SettingsManualToggleShow");
    public static string SettingsManualToggleHide => Get("SettingsManualToggleHide");

// ==== Check-in (used in both Dashboard and Tray) ====
    public static string CheckInNoCookie => Get("CheckInNoCookie");
    public static string CheckInErrorShort => Get("CheckInErrorShort");
    public static string CheckInDoneNoDays => Get("CheckInDoneNoDays");
    /// <summary>
    /// days fills {0}: CheckInDayDone(5) gives "Day 5 ✓" in English and "День 5 ✓" in Russian.
    /// </summary>
    public static string CheckInDayDone(int days) => Format("CheckInDayDone", days);
    public static string CheckInCaptchaError => Get("CheckInCaptchaError");
    public static string CheckInNetworkError => Get("CheckInNetworkError");
    public static string CheckInWaiting => Get("CheckInWaiting");
    public static string CheckInDisabled => Get("CheckInDisabled");
    public static string CheckInUnclaimedShort => Get("CheckInUnclaimedShort");

// ==== Alerts (Balloons) ====
    public static string AlertTransBody => Get("AlertTransBody");

// ==== Context menu (≡) ====
    public static string MenuDiscoverRoles => Get("MenuDiscoverRoles");
    public static string MenuOpenSettings => Get("MenuOpenSettings");

// ==== Dashboard view ====
    public static string DashboardNoData => Get("DashboardNoData");
    /// <summary>
    /// The dashboard labels take no count, so this class does no plural handling for them; any text
    /// that needs a number uses a Format wrapper instead.
    /// </summary>
    public static string OriginalResin => Get("OriginalResin");
    public static string ResinFullyReplenished => Get("ResinFullyReplenished");
    public static string ResinCapReached => Get("ResinCapReached");
    public static string Commissions => Get("Commissions");
    public static string RewardClaimed => Get("RewardClaimed");
    public static string ClaimAtKatheryne => Get("ClaimAtKatheryne");
    public static string ClaimEpAndKatheryne => Get("ClaimEpAndKatheryne");
    /// <summary>
    /// points is already a string, so any number formatting happens before the call; Format only
    /// inserts it. EncounterPointsShort("3/4") gives "EP: 3/4".
    /// </summary>
    public static string EncounterPointsShort(string points) => Format("EncounterPointsShort", points);
    public static string RealmCurrency => Get("RealmCurrency");
    public static string CoffersFull => Get("CoffersFull");
    public static string HomeCoinNotObtained => Get("HomeCoinNotObtained");
    public static string TeapotNotObtained => Get("TeapotNotObtained");
    public static string BossDiscounts => Get("BossDiscounts");
    public static string DiscountedAttempts => Get("DiscountedAttempts");
    public static string AllUsed => Get("AllUsed");
    public static string Transformer => Get("Transformer");
    public static string NotObtained => Get("NotObtained");
    public static string NotInInventory => Get("NotInInventory");
    public static string ReadyBang => Get("ReadyBang"); // "Ready!" for transformer
    public static string ReadyToUse => Get("ReadyToUse");
    public static string Cooldown => Get("Cooldown");
    public static string Expeditions => Get("Expeditions");
    /// <summary>
    /// finished fills {0} and max fills {1}. ExpeditionsReadyCount(3, 5) gives "3 / 5 ready", and
    /// nothing checks that finished stays at or below max.
    /// </summary>
    public static string ExpeditionsReadyCount(int finished, int max) => Format("ExpeditionsReadyCount", finished, max);
    public static string ExpeditionIndex(int index) => Format("ExpeditionIndex", index);
    public static string NoActiveExpeditions => Get("NoActiveExpeditions");
    public static string Completed => Get("Completed");

    // To Temper Thyself and Journey Far
    public static string TemperThyselfTitle => Get("TemperThyselfTitle");
    /// <summary>
    /// Week and day numbers are printed as given, with no range check, so 0 or a value above the
    /// total shows unchanged.
    /// </summary>
    public static string TemperThyselfWeekProgress(int currentWeek, int totalWeeks) => Format("TemperThyselfWeekProgress", currentWeek, totalWeeks);
    public static string TemperThyselfDaysProgress(int doneDays, int reqDays) => Format("TemperThyselfDaysProgress", doneDays, reqDays);
    public static string TemperThyselfTodayDone => Get("TemperThyselfTodayDone");
    public static string TemperThyselfTodayPending => Get("TemperThyselfTodayPending");
    public static string TemperThyselfWeekDone => Get("TemperThyselfWeekDone");
    public static string TemperThyselfRewardReady => Get("TemperThyselfRewardReady");
    public static string TemperThyselfCycleComplete => Get("TemperThyselfCycleComplete");

// ==== Footer ====
    public static string FooterMinimizeHint => Get("FooterMinimizeHint");

// ==== Login window (WebView) ====
    public static string LoginPrompt => Get("LoginPrompt");
    public static string LoginSwitchAccount => Get("LoginSwitchAccount");
    public static string LoginGrabNow => Get("LoginGrabNow");
    public static string LoginSessionCleared => Get("LoginSessionCleared");
    public static string LoginWebViewErrorTitle => Get("LoginWebViewErrorTitle");
    public static string LoginTokensNotFound => Get("LoginTokensNotFound");
    public static string LoginAlreadySignedIn => Get("LoginAlreadySignedIn");

    // ==== Login Choice Prompt Dialog ====
    public static string LoginSavedDataTitle => Get("LoginSavedDataTitle");
    public static string LoginSavedDataDesc => Get("LoginSavedDataDesc");
    public static string LoginNewSignIn => Get("LoginNewSignIn");
    public static string LoginUseSaved => Get("LoginUseSaved");

    /// <summary>
    /// The welcome texts contain "\n" inside their templates, so where lines break is decided by
    /// each translation, not by code.
    /// </summary>
    public static string WelcomeLoginSubtitle => Get("WelcomeLoginSubtitle");
    public static string WelcomeLoginButton => Get("WelcomeLoginButton");
    public static string WelcomeLoginNote => Get("WelcomeLoginNote");
    public static string LoginWebViewRuntimeMissing => Get("LoginWebViewRuntimeMissing");

// ==== Tray (additional items) ====
    public static string TrayLogout => Get("TrayLogout");
    public static string TraySettings => Get("TraySettings");

// ==== Settings window (additional items) ====
    public static string SettingsTitle => Get("SettingsTitle");
    public static string SettingsTabGeneral => Get("SettingsTabGeneral");
    public static string SettingsTabNotifications => Get("SettingsTabNotifications");
    public static string SettingsTabTray => Get("SettingsTabTray");
    public static string SettingsTabAbout => Get("SettingsTabAbout");
    public static string AboutDeveloper => Get("AboutDeveloper");
    public static string AboutVersion => Get("AboutVersion");
    public static string AboutBuildDate => Get("AboutBuildDate");
    public static string AboutLicense => Get("AboutLicense");

    // ==== Settings window (tray / window behavior) ====
    public static string TrayBadgeModeLabel => Get("TrayBadgeModeLabel");
    /// <summary>
    /// These are only captions for tray counter and click options; the option values themselves are
    /// not kept in this class.
    /// </summary>
    public static string TrayBadgeResin => Get("TrayBadgeResin");
    public static string TrayBadgeHomeCoin => Get("TrayBadgeHomeCoin");
    public static string TrayBadgeCommissions => Get("TrayBadgeCommissions");
    public static string TrayBadgeNone => Get("TrayBadgeNone");
    public static string TrayLeftClickLabel => Get("TrayLeftClickLabel");
    public static string TrayClickToggle => Get("TrayClickToggle");
    public static string TrayClickRefresh => Get("TrayClickRefresh");
    public static string TrayDetailedTooltip => Get("TrayDetailedTooltip");
    public static string WindowHideOnDeactivate => Get("WindowHideOnDeactivate");
    public static string WindowTopMost => Get("WindowTopMost");
    public static string AutoStartWindows => Get("AutoStartWindows");
    public static string SettingsServerUid => Get("SettingsServerUid");
    public static string SettingsFind => Get("SettingsFind");
    public static string SettingsTheme => Get("SettingsTheme");
    public static string ThemeSystem => Get("ThemeSystem");
    public static string ThemeDark => Get("ThemeDark");
    public static string ThemeLight => Get("ThemeLight");
    public static string SettingsLanguage => Get("SettingsLanguage");
    public static string LangSystem => Get("LangSystem");
    public static string SettingsAutoCheckIn => Get("SettingsAutoCheckIn");
    public static string SettingsNotifyResin => Get("SettingsNotifyResin");
    public static string SettingsResinUnit => Get("SettingsResinUnit");
    public static string SettingsNotifyExp => Get("SettingsNotifyExp");
    public static string SettingsNotifyTrans => Get("SettingsNotifyTrans");
    public static string SettingsNotifyCoin => Get("SettingsNotifyCoin");
    public static string SettingsCoinUnit => Get("SettingsCoinUnit");
    public static string SettingsCookieLabel => Get("SettingsCookieLabel");
    public static string SettingsWebLogin => Get("SettingsWebLogin");
    public static string SettingsSave => Get("SettingsSave");
    public static string SettingsCancel => Get("SettingsCancel");

    // ==== Notify program menu ====
    public static string TrayOpenDashboard => Get("TrayOpenDashboard");
    /// <summary>
    /// Tray texts shown before data arrives. They are plain lookups, so they also switch when the
    /// language changes.
    /// </summary>
    public static string TrayResinLoading => Get("TrayResinLoading");
    public static string TrayExtraEmpty => Get("TrayExtraEmpty");
    public static string TrayCheckInChecking => Get("TrayCheckInChecking");
    public static string TrayServerSubmenu => Get("TrayServerSubmenu");
    public static string TrayCopyUid => Get("TrayCopyUid");
    /// <summary>
    /// uid is inserted as text: TrayUidCopiedBody("123") gives "UID 123 copied to clipboard." in
    /// English.
    /// </summary>
    public static string TrayUidCopiedBody(string uid) => Format("TrayUidCopiedBody", uid);
    public static string TrayThemeSubmenu => Get("TrayThemeSubmenu");
    public static string TrayLangSubmenu => Get("TrayLangSubmenu");
    public static string TrayRefreshNow => Get("TrayRefreshNow");
    public static string TrayQuickLogin => Get("TrayQuickLogin");
    public static string TrayAutoStart => Get("TrayAutoStart");
    public static string TrayExit => Get("TrayExit");

    // ==== Tray badge/check-in states ====
    public static string TrayCheckInDisabledMenu => Get("TrayCheckInDisabledMenu");
    public static string TrayCheckInUnclaimedMenu => Get("TrayCheckInUnclaimedMenu");
    public static string TrayCheckInErrorMenu => Get("TrayCheckInErrorMenu");
    public static string TrayKatheryneTooltipSuffix => Get("TrayKatheryneTooltipSuffix");

    // ==== Balloon notifications ====
    public static string BalloonCheckInClaimedTitle => Get("BalloonCheckInClaimedTitle");
    /// <summary>
    /// Titles here take no arguments. The matching bodies, such as BalloonCheckInClaimedBody
    /// further down, are formatted with day numbers and suffixes.
    /// </summary>
    public static string BalloonCheckInAlreadyTitle => Get("BalloonCheckInAlreadyTitle");
    public static string BalloonCheckInErrorTitle => Get("BalloonCheckInErrorTitle");
    public static string BalloonCheckInMakeUpTitle => Get("BalloonCheckInMakeUpTitle");
    public static string BalloonCheckInMakeUpLimitTitle => Get("BalloonCheckInMakeUpLimitTitle");
    public static string BalloonCheckInMakeUpLimitBody => Get("BalloonCheckInMakeUpLimitBody");
    public static string BalloonRolesUpdatedTitle => Get("BalloonRolesUpdatedTitle");
    public static string BalloonRolesSearchTitle => Get("BalloonRolesSearchTitle");
    public static string BalloonRolesNotFound => Get("BalloonRolesNotFound");
    public static string BalloonRolesErrorTitle => Get("BalloonRolesErrorTitle");

    // ==== Dashboard / tray warnings ====
    public static string TrayMissingCredsMenu => Get("TrayMissingCredsMenu");
    public static string TrayMissingCredsTooltip => Get("TrayMissingCredsTooltip");
    public static string TrayMissingCredsError => Get("TrayMissingCredsError");
    public static string TrayConnErrorTooltip => Get("TrayConnErrorTooltip");

    // ==== Profile and Character Selection ====
    public static string ProfileUidCopied => Get("ProfileUidCopied");
    public static string CharSelectTitle => Get("CharSelectTitle");
    public static string CharSelectServerLabel => Get("CharSelectServerLabel");
    public static string CharSelectConfirm => Get("CharSelectConfirm");
    public static string CharSelectRefresh => Get("CharSelectRefresh");
    public static string CharSelectSwitchAccount => Get("CharSelectSwitchAccount");

    // ==== Statistics (Genshin Impact Stats) ====
    public static string TabOverview => Get("TabOverview");
    public static string TabStatistics => Get("TabStatistics");
    public static string TabAbyss => Get("TabAbyss");
    public static string TabTheater => Get("TabTheater");
    public static string TabOnslaught => Get("TabOnslaught");
    public static string TabEvents => Get("TabEvents");
    /// <summary>
    /// count fills {0}: EventsOngoingTab(3) gives "Ongoing (3)" and EventsUpcomingTab(0) gives
    /// "Upcoming (0)".
    /// </summary>
    public static string EventsOngoingTab(int count) => Format("EventsOngoingTab", count);
    public static string EventsUpcomingTab(int count) => Format("EventsUpcomingTab", count);
    public static string EventsSectionBanners => Get("EventsSectionBanners");
    public static string EventsSectionList => Get("EventsSectionList");
    public static string EventsBannerCharacter => Get("EventsBannerCharacter");
    public static string EventsBannerWeapon => Get("EventsBannerWeapon");
    public static string EventsBannerChronicled => Get("EventsBannerChronicled");
    /// <summary>
    /// duration is a string that is already formatted, for example from Duration, and gets wrapped
    /// in the language's phrasing: "2 h 05 min" becomes "2 h 05 min left" in English and "Осталось
    /// 2 ч 05 мин" in Russian.
    /// </summary>
    public static string EventsTimeLeft(string duration) => Format("EventsTimeLeft", duration);
    public static string EventsStartsIn(string duration) => Format("EventsStartsIn", duration);
    public static string EventsEnded => Get("EventsEnded");
    public static string EventsCompletedBadge => Get("EventsCompletedBadge");
    public static string EventsNoOngoing => Get("EventsNoOngoing");
    public static string EventsNoUpcoming => Get("EventsNoUpcoming");
    /// <summary>
    /// left fills {0} and total fills {1}. In EventsExploreProgress the "%" is literal template
    /// text after {0}, so 75 gives "Exploration: 75%".
    /// </summary>
    public static string EventsDoubleDropsLeft(int left, int total) => Format("EventsDoubleDropsLeft", left, total);
    public static string EventsExploreProgress(int percent) => Format("EventsExploreProgress", percent);
    public static string EventsSignProgress(int signed, int total) => Format("EventsSignProgress", signed, total);
    public static string StatSectionOverview => Get("StatSectionOverview");
    public static string StatSectionExploration => Get("StatSectionExploration");
    public static string StatSectionOculi => Get("StatSectionOculi");
    public static string StatSectionChests => Get("StatSectionChests");
    public static string StatActiveDays => Get("StatActiveDays");
    public static string StatCharacters => Get("StatCharacters");
    public static string StatAchievements => Get("StatAchievements");
    public static string StatSpiralAbyss => Get("StatSpiralAbyss");
    public static string StatMaxFriendship => Get("StatMaxFriendship");
    public static string StatImaginariumTheater => Get("StatImaginariumTheater");
    /// <summary>
    /// The act number alone is inserted: StatTheaterAct(8) gives "Act 8".
    /// </summary>
    public static string StatTheaterAct(int act) => Format("StatTheaterAct", act);
    public static string StatStygianOnslaught => Get("StatStygianOnslaught");
    public static string StatWaypoints => Get("StatWaypoints");
    public static string StatDomains => Get("StatDomains");
    public static string StatAnemoculi => Get("StatAnemoculi");
    public static string StatGeoculi => Get("StatGeoculi");
    public static string StatElectroculi => Get("StatElectroculi");
    public static string StatDendroculi => Get("StatDendroculi");
    public static string StatHydroculi => Get("StatHydroculi");
    public static string StatPyroculi => Get("StatPyroculi");
    public static string StatMoonoculi => Get("StatMoonoculi");
    public static string StatCryoculi => Get("StatCryoculi");
    public static string StatChestsTotal(int total) => Format("StatChestsTotal", total);
    public static string StatLuxuriousChests => Get("StatLuxuriousChests");
    public static string StatPreciousChests => Get("StatPreciousChests");
    public static string StatExquisiteChests => Get("StatExquisiteChests");
    public static string StatCommonChests => Get("StatCommonChests");
    public static string StatRemarkableChests => Get("StatRemarkableChests");

    // ==== Spiral Abyss Details ====
    public static string AbyssCurrentPeriod => Get("AbyssCurrentPeriod");
    /// <summary>
    /// Abyss, Theater and Onslaught each have their own current/previous keys, and the English
    /// wording differs (Cycle, Season, Period), so none of these pairs can stand in for another.
    /// </summary>
    public static string AbyssPreviousPeriod => Get("AbyssPreviousPeriod");
    public static string AbyssSectionOverview => Get("AbyssSectionOverview");
    public static string AbyssSectionFloors => Get("AbyssSectionFloors");
    public static string AbyssSectionMostPlayed => Get("AbyssSectionMostPlayed");
    public static string AbyssSectionRecords => Get("AbyssSectionRecords");
    public static string AbyssSectionChronicle => Get("AbyssSectionChronicle");
    public static string AbyssLeyLineDisordersHeader => Get("AbyssLeyLineDisordersHeader");
    /// <summary>
    /// chamber is used twice, as {0} in the title and again after the floor in "({1}-{0})".
    /// AbyssChamberTitle(3, 12) gives "Chamber 3  (12-3)", with the two spaces that the English
    /// template contains.
    /// </summary>
    public static string AbyssChamberTitle(int chamber, int floor) => Format("AbyssChamberTitle", chamber, floor);
    /// <summary>
    /// Only 1 maps to the first-half label. 2 and every other value, including 0 and negatives, get
    /// the second-half label.
    /// </summary>
    public static string AbyssHalfLabel(int halfIndex) => halfIndex == 1 ? Get("AbyssFirstHalf") : Get("AbyssSecondHalf");
    public static string AbyssDeepestDescent => Get("AbyssDeepestDescent");
    public static string AbyssStarsEarned => Get("AbyssStarsEarned");
    public static string AbyssWinsBattles => Get("AbyssWinsBattles");
    /// <summary>
    /// AbyssFloorLabel(12) gives "Floor 12", and AbyssBattlesCount(10) gives "10 battles" with the
    /// count before the word.
    /// </summary>
    public static string AbyssFloorLabel(int floor) => Format("AbyssFloorLabel", floor);
    public static string AbyssBattlesCount(int count) => Format("AbyssBattlesCount", count);
    public static string AbyssNoRecords => Get("AbyssNoRecords");
    public static string AbyssRecordStrongestStrike => Get("AbyssRecordStrongestStrike");
    public static string AbyssRecordMostDefeats => Get("AbyssRecordMostDefeats");
    public static string AbyssRecordMostDamageTaken => Get("AbyssRecordMostDamageTaken");
    public static string AbyssRecordElementalSkills => Get("AbyssRecordElementalSkills");
    public static string AbyssRecordElementalBursts => Get("AbyssRecordElementalBursts");

    // ==== Imaginarium Theater Details ====
    public static string TheaterCurrentSeason => Get("TheaterCurrentSeason");
    public static string TheaterPreviousSeason => Get("TheaterPreviousSeason");
    public static string TheaterSectionOverview => Get("TheaterSectionOverview");
    public static string TheaterSectionActs => Get("TheaterSectionActs");
    public static string TheaterSectionActChronicle => Get("TheaterSectionActChronicle");
    public static string TheaterSectionActDetails => Get("TheaterSectionActDetails");
    public static string TheaterActSquadHeader => Get("TheaterActSquadHeader");
    public static string TheaterActEnemiesHeader => Get("TheaterActEnemiesHeader");
    public static string TheaterActBoonsHeader => Get("TheaterActBoonsHeader");
    public static string TheaterActCachesHeader => Get("TheaterActCachesHeader");
    public static string TheaterTrialShort => Get("TheaterTrialShort");
    public static string TheaterSupportShort => Get("TheaterSupportShort");
    public static string TheaterNoEnemies => Get("TheaterNoEnemies");
    public static string TheaterSectionPrincipalCast => Get("TheaterSectionPrincipalCast");
    public static string TheaterSectionRecords => Get("TheaterSectionRecords");
    public static string TheaterSectionEnvisagedEchoes => Get("TheaterSectionEnvisagedEchoes");
    public static string TheaterEchoOpenShort => Get("TheaterEchoOpenShort");
    public static string TheaterEchoObtainedTip => Get("TheaterEchoObtainedTip");
    public static string TheaterEchoUnlockedTip => Get("TheaterEchoUnlockedTip");
    public static string TheaterEchoLockedTip => Get("TheaterEchoLockedTip");
    public static string TheaterEchoCharacterNotOwned => Get("TheaterEchoCharacterNotOwned");
    public static string TheaterEchoRequirementsHint => Get("TheaterEchoRequirementsHint");
    /// <summary>
    /// fetter fills the friendship number: TheaterEchoLevelFriendship(90, 10) gives "Lv.90 •
    /// Friendship 10" in English.
    /// </summary>
    public static string TheaterEchoFriendshipShort(int fetter) => Format("TheaterEchoFriendshipShort", fetter);
    public static string TheaterEchoLevelFriendship(int level, int fetter) => Format("TheaterEchoLevelFriendship", level, fetter);
    /// <summary>
    /// Builds a tooltip of several lines for one echo from its Name, IsCompleted, IsUnlocked, Level
    /// and Fetter. The lines depend on those flags and are joined at the end.
    /// </summary>
    public static string TheaterEchoTooltip(EnvisagedEchoInfo echo)
    {
        // Capacity 4 is the most this method can add: name, status, either level or not-owned, and
        // the requirements hint.
        var lines = new System.Collections.Generic.List<string>(4);
        // A blank or whitespace-only name adds no line, so the status becomes the first line.
        if (!string.IsNullOrWhiteSpace(echo.Name))
            lines.Add(echo.Name);

        // Completion is checked before unlocking, so an echo flagged both completed and unlocked
        // reads as obtained.
        var statusLine = echo.IsCompleted
            ? TheaterEchoObtainedTip
            : echo.IsUnlocked
                ? TheaterEchoUnlockedTip
                : TheaterEchoLockedTip;
        lines.Add(statusLine);

        // A positive level shows level and friendship whatever the status. Otherwise the not-owned
        // line appears only for a locked echo, so an unlocked or completed echo at level 0 gets
        // neither line.
        if (echo.Level > 0)
            lines.Add(TheaterEchoLevelFriendship(echo.Level, echo.Fetter));
        else if (!echo.IsCompleted && !echo.IsUnlocked)
            lines.Add(TheaterEchoCharacterNotOwned);

        // Locked echoes end with the requirements hint. A locked echo named "X" at level 0 gives
        // four lines: "X", "Locked", "Character not obtained", "Requires Lv.90 & Friendship 8". At
        // level 80 with fetter 6 the third line becomes "Lv.80 • Friendship 6".
        if (!echo.IsCompleted && !echo.IsUnlocked)
            lines.Add(TheaterEchoRequirementsHint);

        // A bare "\n" is used as the separator, whatever the OS newline sequence is.
        return string.Join("\n", lines);
    }
    public static string TheaterBestAct => Get("TheaterBestAct");
    public static string TheaterStellas => Get("TheaterStellas");
    public static string TheaterArcanaChallenges => Get("TheaterArcanaChallenges");
    public static string TheaterArcanaAct(int num) => Format("TheaterArcanaAct", num);
    public static string TheaterFlowersSpent => Get("TheaterFlowersSpent");
    public static string TheaterSupportingCast => Get("TheaterSupportingCast");
    public static string TheaterBorrowedByFriends => Get("TheaterBorrowedByFriends");
    public static string TheaterNoRecords => Get("TheaterNoRecords");
    public static string TheaterRecordFastestAct => Get("TheaterRecordFastestAct");
    public static string TheaterRecordTotalTime => Get("TheaterRecordTotalTime");
    /// <summary>
    /// TheaterSecondsShort(45) gives "45s", and TheaterMinutesSecondsShort(2, 5) pads the seconds
    /// through {1:D2} to "2m 05s".
    /// </summary>
    public static string TheaterSecondsShort(int seconds) => Format("TheaterSecondsShort", seconds);
    public static string TheaterMinutesSecondsShort(int mins, int secs) => Format("TheaterMinutesSecondsShort", mins, secs);
    /// <summary>
    /// Ids 1 to 5 map to named difficulties. Any other id, including 0, returns the generic "Best
    /// Act" label instead of failing.
    /// </summary>
    public static string TheaterDifficultyName(int difficultyId) => difficultyId switch
    {
        1 => Get("TheaterDiffEasy"),
        2 => Get("TheaterDiffNormal"),
        3 => Get("TheaterDiffHard"),
        4 => Get("TheaterDiffVisionary"),
        5 => Get("TheaterDiffLunar"),
        _ => Get("TheaterBestAct")
    };

    // ==== Stygian Onslaught Details ====
    public static string OnslaughtCurrentPeriod => Get("OnslaughtCurrentPeriod");
    public static string OnslaughtPreviousPeriod => Get("OnslaughtPreviousPeriod");
    public static string OnslaughtSectionOverview => Get("OnslaughtSectionOverview");
    public static string OnslaughtSectionBosses => Get("OnslaughtSectionBosses");
    public static string OnslaughtDifficulty => Get("OnslaughtDifficulty");
    public static string OnslaughtTotalTime => Get("OnslaughtTotalTime");
    public static string OnslaughtStagesCleared => Get("OnslaughtStagesCleared");
    public static string OnslaughtSoloMode => Get("OnslaughtSoloMode");
    public static string OnslaughtCoopMode => Get("OnslaughtCoopMode");
    public static string OnslaughtNoRecords => Get("OnslaughtNoRecords");
    public static string OnslaughtHighestDps => Get("OnslaughtHighestDps");
    public static string OnslaughtStrongestStrike => Get("OnslaughtStrongestStrike");
    public static string OnslaughtSecondsShort(int seconds) => Format("OnslaughtSecondsShort", seconds);
    /// <summary>
    /// Levels 1 to 6 have names. Anything else falls back to the generic "Difficulty" label, so an
    /// unexpected value still shows readable text.
    /// </summary>
    public static string OnslaughtDifficultyName(int difficulty) => difficulty switch
    {
        1 => Get("OnslaughtDiff1"),
        2 => Get("OnslaughtDiff2"),
        3 => Get("OnslaughtDiff3"),
        4 => Get("OnslaughtDiff4"),
        5 => Get("OnslaughtDiff5"),
        6 => Get("OnslaughtDiff6"),
        _ => Get("OnslaughtDifficulty")
    };
    /// <summary>
    /// These Stats* names read the same keys as the Stat* properties above, so both spellings
    /// return identical text.
    /// </summary>
    public static string StatsActiveDays => Get("StatActiveDays");
    public static string StatsCharacters => Get("StatCharacters");
    public static string StatsAchievements => Get("StatAchievements");
    public static string StatsSpiralAbyss => Get("StatSpiralAbyss");

    // ==== Tray tooltip details (Realm Currency coffers / Parametric Transformer cooldown) ====
    public static string TrayHomeCoinEmpty => Get("TrayHomeCoinEmpty");
    public static string TrayHomeCoinNotObtained => Get("TrayHomeCoinNotObtained");
    /// <summary>
    /// max fills both {0} positions: TrayHomeCoinFull(2400) gives "Realm Currency: 2400/2400
    /// (Full)".
    /// </summary>
    public static string TrayHomeCoinFull(int max) => Format("TrayHomeCoinFull", max);
    /// <summary>
    /// cur, max, day, localFull and left map to {0} through {4}, and localFull is written as
    /// "HH:mm". (1800, 2400, "Tomorrow", 07:30, "9 h 10 min") gives "Realm Currency: 1800/2400
    /// (full Tomorrow at 07:30, in 9 h 10 min)".
    /// </summary>
    public static string TrayHomeCoinStatus(int cur, int max, string day, DateTime localFull, string left) => Format("TrayHomeCoinStatus", cur, max, day, localFull, left);
    public static string TrayTransformerEmpty => Get("TrayTransformerEmpty");
    public static string TrayTransformerNotObtained => Get("TrayTransformerNotObtained");
    public static string TrayTransformerReady => Get("TrayTransformerReady");
    /// <summary>
    /// duration is inserted as given: "3 h 00 min" gives "Parametric Transformer: ready in 3 h 00
    /// min".
    /// </summary>
    public static string TrayTransformerCooldown(string duration) => Format("TrayTransformerCooldown", duration);

// ==== Resin multiples notification ====
    public static string SettingsNotifyResinMultiple => Get("SettingsNotifyResinMultiple");
    public static string BalloonResinMultipleTitle(string region) => Format("BalloonResinMultipleTitle", region);
    /// <summary>
    /// current, max and step fill {0}, {1} and {2}: (120, 200, 40) gives "Original Resin reached
    /// 120 / 200 (multiple of 40).". Nothing here checks that current is a multiple of step.
    /// </summary>
    public static string BalloonResinMultipleMsg(int current, int max, int step) => Format("BalloonResinMultipleMsg", current, max, step);

// ==== Level formatters (Dashboard / tray) ====
    public static string LevelShort(int level) => Format("LevelShort", level);
    /// <summary>
    /// LevelShort and CharacterLevelShort take the same number but use different keys. English
    /// prints "AR 55" and "Lv.55", while Russian and Ukrainian use the same wording for both.
    /// </summary>
    public static string CharacterLevelShort(int level) => Format("CharacterLevelShort", level);

// ==== API and network errors ====
    public static string ApiDailyNoteDisabledHint(string regionName) => Format("ApiDailyNoteDisabledHint", regionName);
    /// <summary>
    /// code fills {0} and msg fills {1}: ApiErrorCode(5, "busy") gives "Code 5: busy". NetworkError
    /// wraps a single message the same way.
    /// </summary>
    public static string ApiErrorCode(int code, string msg) => Format("ApiErrorCode", code, msg);
    public static string NetworkError(string msg) => Format("NetworkError", msg);

// ==== Alert formatters (Balloon notifications) ====
    public static string AlertResinTitle(string region) => Format("AlertResinTitle", region);
    /// <summary>
    /// uid is the third argument and fills {2}: AlertResinBody(160, 200, "7") gives "Currently at
    /// 160 / 200 (UID 7).".
    /// </summary>
    public static string AlertResinBody(int current, int max, string uid) => Format("AlertResinBody", current, max, uid);
    public static string AlertExpTitle(string region) => Format("AlertExpTitle", region);
    public static string AlertExpBody(int finished, int total) => Format("AlertExpBody", finished, total);
    /// <summary>
    /// Adding a uid argument selects a different key, AlertExpBodyWithUid. Its templates print the
    /// uid first but keep it at index {2}, so the argument order stays finished, total, uid.
    /// </summary>
    public static string AlertExpBody(int finished, int total, string uid) => Format("AlertExpBodyWithUid", finished, total, uid);
    public static string AlertTransTitle(string region) => Format("AlertTransTitle", region);
    /// <summary>
    /// uid is the only argument, so it fills {0} in these templates.
    /// </summary>
    public static string AlertTransBodyWithUid(string uid) => Format("AlertTransBodyWithUid", uid);
    public static string AlertCoinTitle(string region) => Format("AlertCoinTitle", region);
    public static string AlertCoinThresholdTitle(string region) => Format("AlertCoinThresholdTitle", region);
    /// <summary>
    /// Unlike the AlertHomeCoin bodies below, this body has no UID placeholder.
    /// </summary>
    public static string AlertCoinBody(int current, int max) => Format("AlertCoinBody", current, max);

    /// <summary>Backward-compatible aliases for casket coin notification keys.</summary>
    public static string AlertHomeCoinTitle(string region) => AlertCoinTitle(region);
    /// <summary>
    /// These titles forward to the AlertCoin titles, so both names give identical text; the two
    /// bodies below still use their own AlertHomeCoin keys.
    /// </summary>
    public static string AlertHomeCoinThresholdTitle(string region) => AlertCoinThresholdTitle(region);
    /// <summary>
    /// max fills {0} and uid fills {1}, but the English template prints the uid first:
    /// AlertHomeCoinBody(2400, "7") gives "UID 7: Realm Currency coffers are full (2400)!".
    /// </summary>
    public static string AlertHomeCoinBody(int max, string uid) => Format("AlertHomeCoinBody", max, uid);
    /// <summary>
    /// current, max and uid fill {0}, {1} and {2}, and the templates print {2} first: (1800, 2400,
    /// "7") gives "UID 7: Realm Currency reached 1800 / 2400.".
    /// </summary>
    public static string AlertHomeCoinThresholdBody(int current, int max, string uid) => Format("AlertHomeCoinThresholdBody", current, max, uid);

// ==== Dashboard text formatters ====
    public static string DashboardLoading(string region) => Format("DashboardLoading", region);
    /// <summary>
    /// dayPrefix is a finished label, such as one from RelativeDay. DayAtTime("Tomorrow", 07:05)
    /// gives "Tomorrow at 07:05" in English, with the time in 24-hour invariant form.
    /// </summary>
    public static string DayAtTime(string dayPrefix, DateTime localTime) => Format("DayAtTime", dayPrefix, localTime);
    public static string InDuration(string duration) => Format("InDuration", duration);
    public static string CommissionsRemaining(int rem) => Format("CommissionsRemaining", rem);
    /// <summary>
    /// FullAtTime leaves out the day. FullDayAtTime puts a day label before the time, for example
    /// "Full Tomorrow at 22:40".
    /// </summary>
    public static string FullAtTime(DateTime localTime) => Format("FullAtTime", localTime);
    public static string FullDayAtTime(string dayLabel, DateTime dt) => Format("FullDayAtTime", dayLabel, dt);

// ==== Footer ====
    public static string FooterCheckIn(string status, DateTime fetchedAt) => Format("FooterCheckIn", status, fetchedAt);
    /// <summary>
    /// Footer times use "HH:mm:ss". FooterCheckIn puts the status before the time: ("Day 5 ✓",
    /// 14:03:09) gives "Check-in: Day 5 ✓ • 14:03:09".
    /// </summary>
    public static string FooterUpdated(DateTime fetchedAt) => Format("FooterUpdated", fetchedAt);

// ==== Authorization ====
    public static string LoginWebViewError(string msg) => Format("LoginWebViewError", msg);

// ==== Tray tooltip check-in status ====
    public static string TrayCheckInStatusMenu(string status, string suffix) => Format("TrayCheckInStatusMenu", status, suffix);
    /// <summary>
    /// The make-up variant has no suffix slot, while the missed variant takes status, suffix and
    /// missedDays as {0}, {1} and {2}. Strings and ints all pass as object, so swapped arguments
    /// would still format without an error.
    /// </summary>
    public static string TrayCheckInMakeUpMenu(string status, int missedDays) => Format("TrayCheckInMakeUpMenu", status, missedDays);
    public static string TrayCheckInMissedMenu(string status, string suffix, int missedDays) => Format("TrayCheckInMissedMenu", status, suffix, missedDays);

// ==== Dashboard widget check-in status ====
    public static string DashboardCheckInUnclaimedMissedSuffix(int missedDays) => Format("DashboardCheckInUnclaimedMissedSuffix", missedDays);

// ==== Balloon notification check-in body ====
    public static string BalloonCheckInClaimedBody(int days, string suffix) => Format("BalloonCheckInClaimedBody", days, suffix);
    public static string BalloonCheckInAlreadyBody(int days, string suffix) => Format("BalloonCheckInAlreadyBody", days, suffix);
    /// <summary>
    /// remainingMissed fills {2}: (12, "", 1) gives "Recovered Day 12. Remaining missed days: 1."
    /// in English.
    /// </summary>
    public static string BalloonCheckInMakeUpBody(int days, string suffix, int remainingMissed) => Format("BalloonCheckInMakeUpBody", days, suffix, remainingMissed);

// ==== Roles/Servers Update notification ====
    public static string BalloonRolesUpdatedBody(int count, string regions) => Format("BalloonRolesUpdatedBody", count, regions);

// ==== Tray hints code and resin ====
    public static string TrayApiErrorTooltip(int code) => Format("TrayApiErrorTooltip", code);
    /// <summary>
    /// max fills both {1} slots in the full-resin templates: ("EU", 200) gives "[EU] Resin: 200/200
    /// — full!".
    /// </summary>
    public static string TrayResinFullTooltip(string region, int max) => Format("TrayResinFullTooltip", region, max);
    public static string TrayResinFullMenu(string region, int max) => Format("TrayResinFullMenu", region, max);
    /// <summary>
    /// Six arguments map to {0} through {5}. The menu version ends with the leftStr countdown, and
    /// the tooltip version below stops after the time. ("EU", 120, 200, "Today", 18:40, "3 h 20
    /// min") gives "[EU] Resin: 120 / 200 (Today at 18:40, in 3 h 20 min)".
    /// </summary>
    public static string TrayResinStatusMenu(string region, int cur, int max, string day, DateTime localFull, string leftStr) => Format("TrayResinStatusMenu", region, cur, max, day, localFull, leftStr);
    public static string TrayResinStatusTooltip(string region, int cur, int max, string day, DateTime localFull) => Format("TrayResinStatusTooltip", region, cur, max, day, localFull);

// ==== TrayExtraLine ====
    public static string TrayExtraLine(int finTasks, int totTasks, int finExp, int maxExp) => Format("TrayExtraLine", finTasks, totTasks, finExp, maxExp);
    /// <summary>
    /// epSummary fills string slot {2}, which moves the expedition numbers to {3} and {4}.
    /// </summary>
    public static string TrayExtraLineWithEp(int finTasks, int totTasks, string epSummary, int finExp, int maxExp) => Format("TrayExtraLineWithEp", finTasks, totTasks, epSummary, finExp, maxExp);
    public static string TrayExtraLineKatheryne(int finTasks, int totTasks, int finExp, int maxExp) => Format("TrayExtraLineKatheryne", finTasks, totTasks, finExp, maxExp);
    /// <summary>
    /// The argument order differs from the other variants: unclaimedEp sits between finTasks and
    /// totTasks to print "{0}+{1}/{2}". (3, 1, 4, 5, 5) gives "⚠ Commissions: 3+1/4 (Katheryne!)  |
    /// Expeditions: 5/5".
    /// </summary>
    public static string TrayExtraLineEpKatheryne(int finTasks, int unclaimedEp, int totTasks, int finExp, int maxExp) => Format("TrayExtraLineEpKatheryne", finTasks, unclaimedEp, totTasks, finExp, maxExp);

// ==== Refresh balloon summary ====
    public static string BalloonRefreshSummary(string fullInfo, int finTasks, int totTasks, int finExp, int maxExp) => Format("BalloonRefreshSummary", fullInfo, finTasks, totTasks, finExp, maxExp);
    /// <summary>
    /// BalloonRefreshSummary above puts fullInfo on its own line before the counts; this title
    /// takes only the region for the bracketed prefix.
    /// </summary>
    public static string BalloonMultiAlertTitle(string region) => Format("BalloonMultiAlertTitle", region);

    /// <summary>Builds the dashboard check-in status: with optional reward and missed days.</summary>
    public static string DashboardCheckInStatus(string checkInText, string? reward = null, int missedDays = 0, bool canMakeUp = false)
    {
        // The prefix comes from the table, but the ": " separator and the " • " before a reward
        // are fixed in code, so they look the same in every language.
        var prefix = Get("DashboardCheckInPrefix");
        // Make-up availability takes priority: when it applies, the reward is dropped and the
        // action suffix replaces the plain one. In English, ("Day 5 ✓", "Gift", 2, true) gives
        // "Check-in: Day 5 ✓ • Missed: 2 d (make up)".
        if (missedDays > 0 && canMakeUp)
        {
            var actionSuffix = Format("DashboardCheckInMissedActionSuffix", missedDays);
            return $"{prefix}: {checkInText}{actionSuffix}";
        }

        // Zero or negative missedDays give no suffix.
        var suffix = missedDays > 0 ? Format("DashboardCheckInMissedSuffix", missedDays) : "";

        // A reward made only of whitespace counts as absent. In English, ("Day 5 ✓", "Gift", 2,
        // false) gives "Check-in: Day 5 ✓ • Gift • Missed: 2 d".
        if (!string.IsNullOrWhiteSpace(reward))
        {
            return $"{prefix}: {checkInText} • {reward}{suffix}";
        }

        // With no reward and no missed days the result is just "Check-in: Day 5 ✓".
        return $"{prefix}: {checkInText}{suffix}";
    }

    /// <summary>
    /// Builds the check-in tooltip with one line per fact, joined by "\n". The header line is
    /// always added, so the result is never empty.
    /// </summary>
    public static string CheckInTooltip(int signedDays, bool isTodayClaimed, string? reward, int missedDays, bool canMakeUp)
    {
        var lines = new System.Collections.Generic.List<string>
        {
            Get("CheckInTooltipHeader")
        };

        // A zero or negative signedDays leaves out the count line.
        if (signedDays > 0)
            lines.Add(Format("CheckInTooltipSignedDays", signedDays));

        if (!string.IsNullOrWhiteSpace(reward))
            lines.Add(Format("CheckInTooltipReward", reward));

        // Missed days take priority over the unclaimed hint: when missedDays is above zero, the
        // unclaimed line is not added even if today is unclaimed.
        if (missedDays > 0)
        {
            lines.Add(Format("CheckInTooltipMissedDays", missedDays));
            // canMakeUp chooses between the action hint and the limit notice, so exactly one of
            // the two follows the missed-days line.
            lines.Add(canMakeUp ? Get("CheckInTooltipMakeUpAvailable") : Get("CheckInTooltipMakeUpLimit"));
        }
        else if (!isTodayClaimed)
        {
            // In English, (5, false, null, 0, false) gives "HoYoLAB Daily Check-In", "Signed this
            // month: Day 5" and "Claim check-in" on three lines.
            lines.Add(Get("CheckInUnclaimedShort"));
        }

        return string.Join("\n", lines);
    }

    /// <summary>
    /// Builds the whole tooltip from one template. The state line and the optional remaining line
    /// are worked out first and passed in as {4} and {5}.
    /// </summary>
    public static string TemperThyselfTooltip(int currentWeek, int totalWeeks, int daysDone, int daysReq, bool todayDone, bool rewardReady, bool cycleDone, string remainingFormatted)
    {
        // The flags are checked in a fixed order: cycle done, then reward ready, then today done,
        // otherwise pending. Only one state line is used even if several flags are true.
        string stateLine = cycleDone ? Get("TemperThyselfStateCycleDone") :
                           rewardReady ? Get("TemperThyselfStateRewardReady") :
                           todayDone ? Get("TemperThyselfStateTodayDone") :
                           Get("TemperThyselfStateTodayPending");
        // The remaining-line templates start with "\n", so a blank remainingFormatted leaves the
        // body ending on the state line with no trailing newline. In English, "3 d 4 h" becomes
        // "\nCycle ends in: 3 d 4 h".
        string remainingLine = !string.IsNullOrWhiteSpace(remainingFormatted) ? Format("TemperThyselfRemainingLine", remainingFormatted) : "";
        // In English, (2, 8, 3, 5, true, false, false, "") gives the title line, then "Cycle
        // progress: Week 2 of 8", "Days this week: 3 of 5" and "Status: Today's training goal
        // completed".
        return Format("TemperThyselfTooltipBody", currentWeek, totalWeeks, daysDone, daysReq, stateLine, remainingLine);
    }

    public static string ArchonQuestTitle => Get("ArchonQuestTitle");
    public static string ArchonQuestAllCompleted => Get("ArchonQuestAllCompleted");
    public static string ArchonQuestCompletedBadge => Get("ArchonQuestCompletedBadge");
    public static string ArchonQuestInProgress => Get("ArchonQuestInProgress");
    public static string ArchonQuestNotOpen => Get("ArchonQuestNotOpen");

    /// <summary>
    /// Returns a header line plus one line per quest, joined by "\n". The list is read in the order
    /// given, which becomes the display order.
    /// </summary>
    public static string ArchonQuestTooltip(IReadOnlyList<ArchonQuestInfo> quests)
    {
        // An empty list is treated as everything completed and returns a single formatted string
        // whose {0} is the title in the current language.
        if (quests.Count == 0)
            return Format("ArchonQuestTooltipAllCompleted", ArchonQuestTitle);

        // The title is always the first line, and the capacity covers it plus one line per quest.
        var lines = new System.Collections.Generic.List<string>(quests.Count + 1) { ArchonQuestTitle };
        foreach (var quest in quests)
        {
            // No number gives the title alone, a number without a title gives the number alone,
            // and both give "number: title". If both are blank, the title is still used, and
            // string.Format writes a null or empty value as nothing, giving "•  (In Progress)" in
            // English.
            var header = string.IsNullOrWhiteSpace(quest.ChapterNum)
                ? quest.ChapterTitle
                : string.IsNullOrWhiteSpace(quest.ChapterTitle)
                    ? quest.ChapterNum
                    : $"{quest.ChapterNum}: {quest.ChapterTitle}";

            // IsOpen alone decides the status. ("2", "Title", open) gives "• 2: Title (In
            // Progress)", and a quest that is not open gets the not-unlocked label.
            var statusText = quest.IsOpen ? ArchonQuestInProgress : ArchonQuestNotOpen;
            lines.Add(Format("ArchonQuestTooltipItem", header, statusText));
        }
        return string.Join("\n", lines);
    }

    // ==== Events / Banners / Limited Activities ====
    public static string EventsPermanent => Get("EventsPermanent");

    // ==== Promo Code Redemption ====
    public static string SettingsPromoCodeButton => Get("SettingsPromoCodeButton");
    /// <summary>
    /// These are plain lookups. PromoUnexpectedErrorText contains "\n\n", so its text has a blank
    /// line between the two sentences.
    /// </summary>
    public static string PromoWindowTitle => Get("PromoWindowTitle");
    public static string PromoServerLabel => Get("PromoServerLabel");
    public static string PromoCodeLabel => Get("PromoCodeLabel");
    public static string PromoCodePlaceholder => Get("PromoCodePlaceholder");
    public static string PromoRedeemButton => Get("PromoRedeemButton");
    public static string PromoCloseButton => Get("PromoCloseButton");
    public static string PromoResultTitle => Get("PromoResultTitle");
    public static string PromoUnexpectedErrorTitle => Get("PromoUnexpectedErrorTitle");
    /// <summary>
    /// A new property needs its key in the English table at least. Get falls back to English and
    /// then to the key name, so a key that exists only in another table shows as raw key text
    /// whenever English is current.
    /// </summary>
    public static string PromoUnexpectedErrorText => Get("PromoUnexpectedErrorText");

    // ==== Dictionaries ====

    [LanguageDefinition("en", "English", "en-us")]
    private static Dictionary<string, string> CreateEn() => new(StringComparer.Ordinal)
    {
        // ==== Base ====
        ["AppTitle"] = "Genshin Impact Monitor",
        ["WindowsBuildUnsupported"] = "Genshin Impact Monitor requires Windows 10 version 22H2 (build {0}) or later.\n\nYour current Windows build: {1}.\nPlease update your operating system via Windows Update.",
        ["WelcomeLoginSubtitle"] = "Sign in to your HoYoLAB account to track Original Resin,\ncommissions, expeditions, and Genshin Impact stats.",
        ["WelcomeLoginButton"] = "Sign in to HoYoLAB",
        ["WelcomeLoginNote"] = "Authentication uses the official HoYoLAB website.\nSession data is stored locally and encrypted.",
        ["LoginWebViewRuntimeMissing"] = "Microsoft Edge WebView2 Runtime is required to sign in to HoYoLAB.\n\nOpen the official Microsoft download page?",
        ["LoginWindowTitle"] = "HoYoLAB Sign-In — Auto Cookie Extraction",
        ["LoginPromptHeader"] = "Sign in to your HoYoLAB account to sync your game data",
        ["TrayLogin"] = "Sign in to HoYoLAB",
        ["LogoutButton"] = "Log Out",
        ["LogoutConfirmTitle"] = "Log Out",
        ["LogoutConfirmText"] = "Sign out of the current HoYoLAB account and return to the login screen?",
        ["AllServers"] = "All Servers",
        ["NoCharactersOnAccount"] = "No characters found on this account",
        ["NoCharactersOnAccountHint"] = "Make sure you signed in to the right HoYoLAB account,\nor click \"Refresh list\".",
        ["NoCharactersOnServer"] = "No characters on the selected server",
        ["ApiErrorFallback"] = "API error",
        ["ApiCaptchaHint"] = "HoYoLAB requested a captcha (open HoYoLAB sign-in in settings)",
        ["ApiCookieExpiredHint"] = "Cookies expired — please sign in again via settings",

        ["ApiDailyNoteDisabledHint"] = "Enable \"Real-Time Notes\" on HoYoLAB for {0}",
        ["ApiErrorCode"] = "Code {0}: {1}",
        ["NetworkError"] = "Network error: {0}",

        ["DateToday"] = "Today",
        ["DateTomorrow"] = "Tomorrow",
        ["DateInTwoDays"] = "In 2 days",
        ["DateShortFormat"] = "MM/dd",

        ["DurationZeroMinutes"] = "0 min",
        ["DurationHoursMinutes"] = "{0} h {1:D2} min",
        ["DurationMinutesSeconds"] = "{0} min {1:D2} sec",
        ["DurationMinutes"] = "{0} min",
        ["ShortDaysHours"] = "{0} d {1} h",
        ["ShortHoursMinutes"] = "{0} h {1} m",

        ["LevelShort"] = "AR {0}",
        ["CharacterLevelShort"] = "Lv.{0}",

        ["SettingsAuthHeader"] = "HoYoLAB Account:",
        ["SettingsAuthConnected"] = "Authorized (Cookie saved)",
        ["SettingsAuthNotConnected"] = "Not signed in",
        ["SettingsManualToggleShow"] = "Enter Cookie manually ▾",
        ["SettingsManualToggleHide"] = "Hide manual input ▴",

        ["CheckInNoCookie"] = "no Cookie",
        ["CheckInErrorShort"] = "error",
        ["CheckInDoneNoDays"] = "Claimed ✓",
        ["CheckInDayDone"] = "Day {0} ✓",
        ["CheckInCaptchaError"] = "HoYoLAB requested a captcha for check-in — please claim manually in browser.",
        ["CheckInNetworkError"] = "network error",
        ["CheckInWaiting"] = "waiting...",
        ["CheckInDisabled"] = "off",
        ["CheckInUnclaimedShort"] = "Claim check-in",
        ["DashboardCheckInPrefix"] = "Check-in",
        ["DashboardCheckInMissedSuffix"] = " • Missed: {0} d",
        ["DashboardCheckInMissedActionSuffix"] = " • Missed: {0} d (make up)",
        ["DashboardCheckInUnclaimedMissedSuffix"] = " (+missed: {0})",
        ["CheckInTooltipHeader"] = "HoYoLAB Daily Check-In",
        ["CheckInTooltipSignedDays"] = "Signed this month: Day {0}",
        ["CheckInTooltipReward"] = "Reward: {0}",
        ["CheckInTooltipMissedDays"] = "Missed days this month: {0}",
        ["CheckInTooltipMakeUpAvailable"] = "Click to complete tasks and make up a missed day",
        ["CheckInTooltipMakeUpLimit"] = "Daily or monthly make-up limit reached (1/day, 3/month)",

        ["AlertResinTitle"] = "[{0}] Original Resin is high!",
        ["AlertResinBody"] = "Currently at {0} / {1} (UID {2}).",
        ["AlertExpTitle"] = "[{0}] All expeditions completed!",
        ["AlertExpBody"] = "{0} of {1} expeditions finished — ready to claim.",
        ["AlertExpBodyWithUid"] = "UID {2}: {0} of {1} expeditions finished — ready to claim.",
        ["AlertTransTitle"] = "[{0}] Parametric Transformer is ready!",
        ["AlertTransBody"] = "Parametric Transformer cooldown finished and is ready to use.",
        ["AlertTransBodyWithUid"] = "UID {0}: Parametric Transformer cooldown finished and is ready to use.",
        ["AlertCoinTitle"] = "[{0}] Realm Currency coffers are full!",
        ["AlertCoinThresholdTitle"] = "[{0}] Realm Currency threshold reached",
        ["AlertCoinBody"] = "Accumulated {0} / {1} Realm Currency.",
        ["AlertHomeCoinBody"] = "UID {1}: Realm Currency coffers are full ({0})!",
        ["AlertHomeCoinThresholdBody"] = "UID {2}: Realm Currency reached {0} / {1}.",

        ["MenuDiscoverRoles"] = "↻ Discover all servers from Cookie",
        ["MenuOpenSettings"] = "⚙ Settings & HoYoLAB sign-in...",

        ["DashboardNoData"] = "No data. Click ↻ to refresh.",
        ["DashboardLoading"] = "Loading ({0})...",
        ["DayAtTime"] = "{0} at {1:HH:mm}",
        ["InDuration"] = "in {0}",
        ["FullAtTime"] = "Full at {0:HH:mm}",
        ["FullDayAtTime"] = "Full {0} at {1:HH:mm}",

        ["OriginalResin"] = "Original Resin",
        ["ResinFullyReplenished"] = "Fully replenished",
        ["ResinCapReached"] = "Cap reached",
        ["Commissions"] = "Commissions",
        ["CommissionsRemaining"] = "Remaining: {0}",
        ["RewardClaimed"] = "Reward claimed",
        ["ClaimAtKatheryne"] = "Claim at Katheryne!",
        ["ClaimEpAndKatheryne"] = "Claim EP → Katheryne!",
        ["EncounterPointsShort"] = "EP: {0}",
        ["RealmCurrency"] = "Realm Currency",
        ["CoffersFull"] = "Coffers full",
        ["HomeCoinNotObtained"] = "Not obtained",
        ["TeapotNotObtained"] = "Teapot not obtained",
        ["BossDiscounts"] = "Boss Discounts",
        ["DiscountedAttempts"] = "Discounted attempts",
        ["AllUsed"] = "All used",
        ["Transformer"] = "Transformer",
        ["NotObtained"] = "Not obtained",
        ["NotInInventory"] = "Not in inventory",
        ["ReadyBang"] = "Ready!",
        ["ReadyToUse"] = "Ready to use",
        ["Cooldown"] = "Cooldown",
        ["Expeditions"] = "Expeditions",
        ["ExpeditionsReadyCount"] = "{0} / {1} ready",
        ["ExpeditionIndex"] = "Expedition #{0}",
        ["NoActiveExpeditions"] = "No active expeditions",
        ["Completed"] = "Completed",
        ["TemperThyselfTitle"] = "To Temper Thyself and Journey Far",
        ["TemperThyselfWeekProgress"] = "Week {0} / {1}",
        ["TemperThyselfDaysProgress"] = "Weekly days: {0} / {1}",
        ["TemperThyselfTodayDone"] = "Today: goal completed ✓",
        ["TemperThyselfTodayPending"] = "Today: pending",
        ["TemperThyselfWeekDone"] = "Weekly goal completed ✓",
        ["TemperThyselfRewardReady"] = "Reward ready to claim!",
        ["TemperThyselfCycleComplete"] = "Cycle completed ✓",
        ["TemperThyselfStateCycleDone"] = "Status: All cycle weeks completed",
        ["TemperThyselfStateRewardReady"] = "Status: Reward ready to claim",
        ["TemperThyselfStateTodayDone"] = "Status: Today's training goal completed",
        ["TemperThyselfStateTodayPending"] = "Status: Complete 4 commissions & spend 120 Resin",
        ["TemperThyselfRemainingLine"] = "\nCycle ends in: {0}",
        ["TemperThyselfTooltipBody"] = "To Temper Thyself and Journey Far\nCycle progress: Week {0} of {1}\nDays this week: {2} of {3}\n{4}{5}",
        ["ArchonQuestTitle"] = "Archon Quests",
        ["ArchonQuestAllCompleted"] = "All Archon Quests completed",
        ["ArchonQuestCompletedBadge"] = "Completed ✓",
        ["ArchonQuestInProgress"] = "In Progress",
        ["ArchonQuestNotOpen"] = "Not Unlocked",
        ["ArchonQuestTooltipAllCompleted"] = "{0}\nStatus: All available Archon Quests completed ✓",
        ["ArchonQuestTooltipItem"] = "• {0} ({1})",

        ["FooterCheckIn"] = "Check-in: {0} • {1:HH:mm:ss}",
        ["FooterUpdated"] = "Updated at {0:HH:mm:ss}",
        ["FooterMinimizeHint"] = "✕ — minimize to tray",

        ["LoginPrompt"] = "Sign in to your HoYoLAB account — Cookies will be captured automatically",
        ["LoginSwitchAccount"] = "Switch account (Sign out)",
        ["LoginGrabNow"] = "Grab Cookie now",
        ["LoginSessionCleared"] = "Session cleared. Please sign in to the desired HoYoLAB account...",
        ["LoginWebViewErrorTitle"] = "WebView2 Error",
        ["LoginWebViewError"] = "Failed to start embedded WebView2 browser:\n{0}\n\nYou can still paste your Cookie manually in the settings window.",
        ["LoginTokensNotFound"] = "Auth tokens not found yet — please complete sign-in on the page first.",
        ["LoginAlreadySignedIn"] = "You are already signed in. Click \"Grab Cookie now\" or \"Switch account\".",

        ["LoginSavedDataTitle"] = "Saved HoYoLAB session found",
        ["LoginSavedDataDesc"] = "Saved login data already exists. Would you like to perform a new sign-in or use the saved session?",
        ["LoginNewSignIn"] = "New sign-in",
        ["LoginUseSaved"] = "Use saved session",

        ["TrayLogout"] = "Log out of account",
        ["TraySettings"] = "Settings",
        ["TrayHomeCoinEmpty"] = "Realm Currency: —",
        ["TrayHomeCoinNotObtained"] = "Realm Currency: Not obtained",
        ["TrayHomeCoinFull"] = "Realm Currency: {0}/{0} (Full)",
        ["TrayHomeCoinStatus"] = "Realm Currency: {0}/{1} (full {2} at {3:HH:mm}, in {4})",
        ["TrayTransformerEmpty"] = "Parametric Transformer: —",
        ["TrayTransformerNotObtained"] = "Parametric Transformer: Not obtained",
        ["TrayTransformerReady"] = "Parametric Transformer: Ready!",
        ["TrayTransformerCooldown"] = "Parametric Transformer: ready in {0}",

        ["SettingsTitle"] = "Settings",
        ["SettingsTabGeneral"] = "General & Account",
        ["SettingsTabNotifications"] = "Notifications",
        ["SettingsTabTray"] = "Tray & Window",
        ["SettingsTabAbout"] = "About",
        ["AboutDeveloper"] = "Developer",
        ["AboutVersion"] = "Version",
        ["AboutBuildDate"] = "Build Date",
        ["AboutLicense"] = "License",
        ["TrayBadgeModeLabel"] = "Tray icon counter:",
        ["TrayBadgeResin"] = "Original Resin",
        ["TrayBadgeHomeCoin"] = "Realm Currency",
        ["TrayBadgeCommissions"] = "Completed Commissions",
        ["TrayBadgeNone"] = "None (icon only)",
        ["TrayLeftClickLabel"] = "Tray icon left-click:",
        ["TrayClickToggle"] = "Show / hide window",
        ["TrayClickRefresh"] = "Refresh data",
        ["TrayDetailedTooltip"] = "Show detailed tooltip on hover",
        ["WindowHideOnDeactivate"] = "Hide window when clicking outside",
        ["WindowTopMost"] = "Keep window always on top",
        ["AutoStartWindows"] = "Launch automatically with Windows",
        ["SettingsServerUid"] = "Server / UID:",
        ["SettingsFind"] = "Find",
        ["SettingsTheme"] = "Theme:",
        ["ThemeSystem"] = "System (Default)",
        ["ThemeDark"] = "Dark",
        ["ThemeLight"] = "Light",
        ["SettingsLanguage"] = "Language:",
        ["LangSystem"] = "System (Auto)",
        ["SettingsAutoCheckIn"] = "Auto-claim daily HoYoLAB check-in",
        ["SettingsNotifyResin"] = "Notify when resin >=",
        ["SettingsResinUnit"] = "res.",
        ["SettingsNotifyExp"] = "Notify when expeditions complete",
        ["SettingsNotifyTrans"] = "Notify when transformer is ready",
        ["SettingsNotifyCoin"] = "Notify when Realm Currency reaches:",
        ["SettingsCoinUnit"] = "coins",
        ["SettingsCookieLabel"] = "HoYoLAB Cookie:",
        ["SettingsWebLogin"] = "Sign in via HoYoLAB",
        ["SettingsSave"] = "Save",
        ["SettingsCancel"] = "Cancel",

        ["TrayOpenDashboard"] = "Open monitoring dashboard",
        ["TrayResinLoading"] = "Resin: loading...",
        ["TrayExtraEmpty"] = "Commissions: — | Expeditions: —",
        ["TrayCheckInChecking"] = "HoYoLAB Check-in: checking...",
        ["TrayServerSubmenu"] = "Server / Character",
        ["TrayCopyUid"] = "Copy UID",
        ["TrayUidCopiedBody"] = "UID {0} copied to clipboard.",
        ["TrayThemeSubmenu"] = "Theme",
        ["TrayLangSubmenu"] = "Language",
        ["TrayRefreshNow"] = "Refresh now",
        ["TrayQuickLogin"] = "Sign in to HoYoLAB...",
        ["TrayAutoStart"] = "Start with Windows",
        ["TrayExit"] = "Exit",

        ["TrayCheckInStatusMenu"] = "HoYoLAB Check-in: {0}{1}",
        ["TrayCheckInMakeUpMenu"] = "HoYoLAB Check-in: {0} • Missed: {1} d (click to make up)",
        ["TrayCheckInMissedMenu"] = "HoYoLAB Check-in: {0}{1} • Missed: {2} d",
        ["TrayCheckInDisabledMenu"] = "HoYoLAB Check-in: auto-claim disabled",
        ["TrayCheckInUnclaimedMenu"] = "HoYoLAB Check-in: Unclaimed (click to claim)",
        ["TrayCheckInErrorMenu"] = "HoYoLAB Check-in: error (click to retry)",
        ["TrayKatheryneTooltipSuffix"] = " | Katheryne!",

        ["BalloonCheckInClaimedTitle"] = "Daily HoYoLAB check-in claimed!",
        ["BalloonCheckInClaimedBody"] = "Day {0}{1} — reward sent to your in-game mail.",
        ["BalloonCheckInAlreadyTitle"] = "Daily HoYoLAB check-in",
        ["BalloonCheckInAlreadyBody"] = "Today's check-in is already claimed (Day {0}{1}).",
        ["BalloonCheckInErrorTitle"] = "HoYoLAB Check-in Error",
        ["BalloonCheckInMakeUpTitle"] = "Missed HoYoLAB check-in recovered!",
        ["BalloonCheckInMakeUpBody"] = "Recovered Day {0}{1}. Remaining missed days: {2}.",
        ["BalloonCheckInMakeUpLimitTitle"] = "HoYoLAB Make-Up Check-In",
        ["BalloonCheckInMakeUpLimitBody"] = "No make-up check-ins available right now (limit: 1 per day, 3 per month).",
        ["BalloonRolesUpdatedTitle"] = "HoYoLAB servers updated",
        ["BalloonRolesUpdatedBody"] = "Characters found: {0} ({1})",
        ["BalloonRolesSearchTitle"] = "Server search",
        ["BalloonRolesNotFound"] = "No additional servers found for this Cookie.",
        ["BalloonRolesErrorTitle"] = "Server search error",

        ["TrayMissingCredsMenu"] = "Cookie or UID is not set",
        ["TrayMissingCredsTooltip"] = "Resin: setup required",
        ["TrayMissingCredsError"] = "Cookie or UID is missing. Open settings.",
        ["TrayConnErrorTooltip"] = "Resin: connection error",

        ["TrayApiErrorTooltip"] = "HoYoLAB error ({0})",
        ["TrayResinFullTooltip"] = "[{0}] Resin: {1}/{1} — full!",
        ["TrayResinFullMenu"] = "[{0}] Resin: {1} / {1} (full!)",
        ["TrayResinStatusMenu"] = "[{0}] Resin: {1} / {2} ({3} at {4:HH:mm}, in {5})",
        ["TrayResinStatusTooltip"] = "[{0}] Resin: {1}/{2} ({3} at {4:HH:mm})",
        ["TrayExtraLine"] = "Commissions: {0}/{1}  |  Expeditions: {2}/{3}",
        ["TrayExtraLineWithEp"] = "Commissions: {0}/{1} (EP: {2})  |  Expeditions: {3}/{4}",
        ["TrayExtraLineKatheryne"] = "⚠ Commissions: {0}/{1} (claim at Katheryne!)  |  Expeditions: {2}/{3}",
        ["TrayExtraLineEpKatheryne"] = "⚠ Commissions: {0}+{1}/{2} (Katheryne!)  |  Expeditions: {3}/{4}",
        ["BalloonRefreshSummary"] = "{0}\nCommissions: {1}/{2} • Expeditions: {3}/{4}",
        ["BalloonMultiAlertTitle"] = "[{0}] Genshin Impact Monitor Alerts",
        ["ProfileUidCopied"] = "Copied",
        ["CharSelectTitle"] = "Select Character",
        ["CharSelectServerLabel"] = "Server:",
        ["CharSelectConfirm"] = "Confirm",
        ["CharSelectRefresh"] = "↻ Refresh list",
        ["CharSelectSwitchAccount"] = "Switch Account",

        ["TabOverview"] = "Overview",
        ["TabStatistics"] = "Statistics",
        ["TabAbyss"] = "Abyss",
        ["TabTheater"] = "Theater",
        ["TabOnslaught"] = "Onslaught",
        ["StatSectionOverview"] = "Overview & Challenges",
        ["StatSectionExploration"] = "World Exploration",
        ["StatSectionOculi"] = "Oculi",
        ["StatSectionChests"] = "Chests",
        ["StatActiveDays"] = "Active Days",
        ["StatCharacters"] = "Characters",
        ["StatAchievements"] = "Achievements",
        ["StatSpiralAbyss"] = "Spiral Abyss",
        ["StatMaxFriendship"] = "Max Friendship",
        ["StatImaginariumTheater"] = "Imaginarium Theater",
        ["StatTheaterAct"] = "Act {0}",
        ["StatStygianOnslaught"] = "Stygian Onslaught",
        ["StatWaypoints"] = "Waypoints",
        ["StatDomains"] = "Domains",
        ["StatAnemoculi"] = "Anemoculi",
        ["StatGeoculi"] = "Geoculi",
        ["StatElectroculi"] = "Electroculi",
        ["StatDendroculi"] = "Dendroculi",
        ["StatHydroculi"] = "Hydroculi",
        ["StatPyroculi"] = "Pyroculi",
        ["StatMoonoculi"] = "Moonoculi",
        ["StatCryoculi"] = "Cryoculi",
        ["StatChestsTotal"] = "Total: {0}",
        ["StatLuxuriousChests"] = "Luxurious",
        ["StatPreciousChests"] = "Precious",
        ["StatExquisiteChests"] = "Exquisite",
        ["StatCommonChests"] = "Common",
        ["StatRemarkableChests"] = "Remarkable",

        ["AbyssCurrentPeriod"] = "Current Cycle",
        ["AbyssPreviousPeriod"] = "Previous Cycle",
        ["AbyssSectionOverview"] = "Cycle Summary",
        ["AbyssSectionFloors"] = "Abyssal Moon Spire",
        ["AbyssSectionMostPlayed"] = "Most Played Characters",
        ["AbyssSectionRecords"] = "Battle Records",
        ["AbyssSectionChronicle"] = "Floor Chronicle",
        ["AbyssLeyLineDisordersHeader"] = "Ley Line Disorders:",
        ["AbyssChamberTitle"] = "Chamber {0}  ({1}-{0})",
        ["AbyssFirstHalf"] = "First Half",
        ["AbyssSecondHalf"] = "Second Half",
        ["AbyssDeepestDescent"] = "Deepest Descent",
        ["AbyssStarsEarned"] = "Abyssal Stars",
        ["AbyssWinsBattles"] = "Wins / Battles",
        ["AbyssFloorLabel"] = "Floor {0}",
        ["AbyssBattlesCount"] = "{0} battles",
        ["AbyssNoRecords"] = "No battle records for this cycle",
        ["AbyssRecordStrongestStrike"] = "Strongest Single Strike",
        ["AbyssRecordMostDefeats"] = "Most Defeats",
        ["AbyssRecordMostDamageTaken"] = "Most Damage Taken",
        ["AbyssRecordElementalSkills"] = "Elemental Skills Cast",
        ["AbyssRecordElementalBursts"] = "Elemental Bursts Unleashed",

        ["TheaterCurrentSeason"] = "Current Season",
        ["TheaterPreviousSeason"] = "Previous Season",
        ["TheaterSectionOverview"] = "Season Summary",
        ["TheaterSectionActs"] = "Act Progress",
        ["TheaterSectionActChronicle"] = "Act-by-Act Chronicle",
        ["TheaterSectionActDetails"] = "Act Lineup & Enemies",
        ["TheaterActSquadHeader"] = "Party",
        ["TheaterActEnemiesHeader"] = "Enemies",
        ["TheaterActBoonsHeader"] = "Brilliant Blessings",
        ["TheaterActCachesHeader"] = "Mystery Caches",
        ["TheaterTrialShort"] = "Trial",
        ["TheaterSupportShort"] = "Support",
        ["TheaterNoEnemies"] = "No enemy data",
        ["TheaterSectionPrincipalCast"] = "Principal Cast",
        ["TheaterSectionRecords"] = "Performance Highlights",
        ["TheaterSectionEnvisagedEchoes"] = "Envisaged Echoes",
        ["TheaterEchoOpenShort"] = "Open",
        ["TheaterEchoObtainedTip"] = "Echo obtained ✓",
        ["TheaterEchoUnlockedTip"] = "Challenge unlocked",
        ["TheaterEchoLockedTip"] = "Locked",
        ["TheaterEchoCharacterNotOwned"] = "Character not obtained",
        ["TheaterEchoRequirementsHint"] = "Requires Lv.90 & Friendship 8",
        ["TheaterEchoFriendshipShort"] = "Friendship {0}",
        ["TheaterEchoLevelFriendship"] = "Lv.{0} • Friendship {1}",
        ["TheaterBestAct"] = "Best Act",
        ["TheaterStellas"] = "Stellas",
        ["TheaterArcanaChallenges"] = "Arcana",
        ["TheaterArcanaAct"] = "Arcana {0}",
        ["TheaterFlowersSpent"] = "Flowers Spent",
        ["TheaterSupportingCast"] = "Invitations",
        ["TheaterBorrowedByFriends"] = "Friend Assists",
        ["TheaterNoRecords"] = "No records for this season",
        ["TheaterRecordFastestAct"] = "Fastest Act",
        ["TheaterRecordTotalTime"] = "Total Time",
        ["TheaterSecondsShort"] = "{0}s",
        ["TheaterMinutesSecondsShort"] = "{0}m {1:D2}s",
        ["TheaterDiffEasy"] = "Easy",
        ["TheaterDiffNormal"] = "Normal",
        ["TheaterDiffHard"] = "Hard",
        ["TheaterDiffVisionary"] = "Visionary",
        ["TheaterDiffLunar"] = "Lunar",

        ["OnslaughtCurrentPeriod"] = "Current Period",
        ["OnslaughtPreviousPeriod"] = "Previous Period",
        ["OnslaughtSectionOverview"] = "Period Overview",
        ["OnslaughtSectionBosses"] = "Boss Challenges",
        ["OnslaughtDifficulty"] = "Difficulty",
        ["OnslaughtTotalTime"] = "Total Time",
        ["OnslaughtStagesCleared"] = "Stages",
        ["OnslaughtSoloMode"] = "Single Player",
        ["OnslaughtCoopMode"] = "Co-Op",
        ["OnslaughtNoRecords"] = "No challenge records for this period",
        ["OnslaughtHighestDps"] = "Highest DPS",
        ["OnslaughtStrongestStrike"] = "Strongest Strike",
        ["OnslaughtSecondsShort"] = "{0}s",
        ["OnslaughtDiff1"] = "Normal",
        ["OnslaughtDiff2"] = "Advancing",
        ["OnslaughtDiff3"] = "Hard",
        ["OnslaughtDiff4"] = "Menacing",
        ["OnslaughtDiff5"] = "Fearless",
        ["OnslaughtDiff6"] = "Dire",

        ["SettingsNotifyResinMultiple"] = "Notify on resin multiple of:",
        ["BalloonResinMultipleTitle"] = "[{0}] Resin Milestone",
        ["BalloonResinMultipleMsg"] = "Original Resin reached {0} / {1} (multiple of {2}).",
        ["TabEvents"] = "Events",
        ["EventsOngoingTab"] = "Ongoing ({0})",
        ["EventsUpcomingTab"] = "Upcoming ({0})",
        ["EventsSectionBanners"] = "Event Wishes",
        ["EventsSectionList"] = "Events & Challenges",
        ["EventsBannerCharacter"] = "Character Event Wish",
        ["EventsBannerWeapon"] = "Weapon Event Wish",
        ["EventsBannerChronicled"] = "Chronicled Wish",
        ["EventsTimeLeft"] = "{0} left",
        ["EventsStartsIn"] = "In {0}",
        ["EventsEnded"] = "Ended",
        ["EventsCompletedBadge"] = "Completed ✓",
        ["EventsNoOngoing"] = "No active events right now",
        ["EventsNoUpcoming"] = "No upcoming events announced yet",
        ["EventsDoubleDropsLeft"] = "Double drops today: {0}/{1}",
        ["EventsExploreProgress"] = "Exploration: {0}%",
        ["EventsSignProgress"] = "Checked in: {0}/{1} d",
        ["EventsPermanent"] = "Permanent",

        // ==== Promo Code Redemption ====
        ["SettingsPromoCodeButton"] = "Redeem Promo Code...",
        ["PromoWindowTitle"] = "Redeem Promo Code",
        ["PromoServerLabel"] = "Server / Character:",
        ["PromoCodeLabel"] = "Promo code:",
        ["PromoCodePlaceholder"] = "Enter promo code...",
        ["PromoRedeemButton"] = "Redeem",
        ["PromoCloseButton"] = "Close",
        ["PromoResultTitle"] = "Promo Code",
        ["PromoUnexpectedErrorTitle"] = "Unexpected Error",
        ["PromoUnexpectedErrorText"] = "An unexpected error occurred while redeeming the promo code (captcha verification may be required or session data expired).\n\nWould you like to open the official Genshin Impact website to enter the promo code directly?"
    };

    /// <summary>
    /// Maps the same keys to Russian text and registers "ru-ru" as the API code, which ApiLangCode
    /// returns while "ru" is current. Keys that are missing or empty here fall back to CreateEn
    /// through Get. The indexer-style initializer means a repeated key quietly keeps its last value
    /// instead of throwing, and each call of the method builds a new dictionary.
    /// </summary>
    [LanguageDefinition("ru", "Русский", "ru-ru")]
    private static Dictionary<string, string> CreateRu() => new(StringComparer.Ordinal)
    {
        ["AppTitle"] = "Genshin Impact Monitor",
        ["WindowsBuildUnsupported"] = "Для работы Genshin Impact Monitor требуется Windows 10 версии 22H2 (сборка {0}) или новее.\n\nВаша текущая сборка Windows: {1}.\nПожалуйста, обновите систему через «Центр обновления Windows».",
        ["WelcomeLoginSubtitle"] = "Войдите в аккаунт HoYoLAB, чтобы отслеживать Смолу,\nпоручения, экспедиции и статистику Genshin Impact.",
        ["WelcomeLoginButton"] = "Войти в аккаунт HoYoLAB",
        ["WelcomeLoginNote"] = "Авторизация проходит через официальный сайт HoYoLAB.\nДанные сессии хранятся локально в зашифрованном виде.",
        ["LoginWebViewRuntimeMissing"] = "В системе не найден компонент Microsoft Edge WebView2 Runtime, необходимый для входа в HoYoLAB.\n\nОткрыть официальную страницу загрузки Microsoft?",
        ["LoginWindowTitle"] = "Вход в HoYoLAB — Автополучение Cookie",
        ["LoginPromptHeader"] = "Войдите в аккаунт HoYoLAB для автоматической синхронизации данных",
        ["TrayLogin"] = "Войти в HoYoLAB",
        ["LogoutButton"] = "Выйти из аккаунта",
        ["LogoutConfirmTitle"] = "Выход из аккаунта",
        ["LogoutConfirmText"] = "Выйти из текущего аккаунта HoYoLAB и вернуться в окно входа?",
        ["AllServers"] = "Все серверы",
        ["NoCharactersOnAccount"] = "На аккаунте отсутствуют персонажи",
        ["NoCharactersOnAccountHint"] = "Убедитесь, что вы вошли в нужный аккаунт HoYoLAB,\nили нажмите «Обновить список».",
        ["NoCharactersOnServer"] = "На выбранном сервере нет персонажей",
        ["ApiErrorFallback"] = "Ошибка API",
        ["ApiCaptchaHint"] = "HoYoLAB запросил капчу (откройте вход HoYoLAB в настройках)",
        ["ApiCookieExpiredHint"] = "Cookie устарели — войдите заново через настройки",
        ["ApiDailyNoteDisabledHint"] = "Включите «Заметки в реальном времени» для сервера {0}",
        ["ApiErrorCode"] = "Код {0}: {1}",
        ["NetworkError"] = "Ошибка сети: {0}",
        ["DateToday"] = "Сегодня",
        ["DateTomorrow"] = "Завтра",
        ["DateInTwoDays"] = "Послезавтра",
        ["DateShortFormat"] = "dd.MM",
        ["DurationZeroMinutes"] = "0 мин",
        ["DurationHoursMinutes"] = "{0} ч {1:D2} мин",
        ["DurationMinutesSeconds"] = "{0} мин {1:D2} сек",
        ["DurationMinutes"] = "{0} мин",
        ["ShortDaysHours"] = "{0} д {1} ч",
        ["ShortHoursMinutes"] = "{0} ч {1} м",
        ["LevelShort"] = "Ур. {0}",
        ["CharacterLevelShort"] = "Ур. {0}",
        ["SettingsAuthHeader"] = "Аккаунт HoYoLAB:",
        ["SettingsAuthConnected"] = "Авторизован (Cookie сохранены)",
        ["SettingsAuthNotConnected"] = "Вход не выполнен",
        ["SettingsManualToggleShow"] = "Ввести Cookie вручную ▾",
        ["SettingsManualToggleHide"] = "Скрыть ручной ввод ▴",
        ["CheckInNoCookie"] = "нет Cookie",
        ["CheckInErrorShort"] = "ошибка",
        ["CheckInDoneNoDays"] = "Выполнена ✓",
        ["CheckInDayDone"] = "День {0} ✓",
        ["CheckInCaptchaError"] = "HoYoLAB запросил капчу при отметке — отметьтесь вручную в браузере.",
        ["CheckInNetworkError"] = "ошибка сети",
        ["CheckInWaiting"] = "ожидание...",
        ["CheckInDisabled"] = "выкл.",
        ["CheckInUnclaimedShort"] = "Забрать отметку",
        ["DashboardCheckInPrefix"] = "Отметка",
        ["DashboardCheckInMissedSuffix"] = " • Пропущено: {0} дн.",
        ["DashboardCheckInMissedActionSuffix"] = " • Пропущено: {0} дн. (наверстать)",
        ["DashboardCheckInUnclaimedMissedSuffix"] = " (+пропущ.: {0})",
        ["CheckInTooltipHeader"] = "Ежедневная отметка HoYoLAB",
        ["CheckInTooltipSignedDays"] = "Отмечено в этом месяце: День {0}",
        ["CheckInTooltipReward"] = "Награда: {0}",
        ["CheckInTooltipMissedDays"] = "Пропущено дней в этом месяце: {0}",
        ["CheckInTooltipMakeUpAvailable"] = "Нажмите, чтобы выполнить задания и наверстать пропущенный день",
        ["CheckInTooltipMakeUpLimit"] = "Дневной или месячный лимит восстановления исчерпан (1/день, 3/мес.)",
        ["AlertResinTitle"] = "[{0}] Смола накопилась!",
        ["AlertResinBody"] = "Сейчас {0} из {1} ед. (UID {2}).",
        ["AlertExpTitle"] = "[{0}] Все экспедиции завершены!",
        ["AlertExpBody"] = "Готово {0} из {1} экспедиций — можно забрать награды.",
        ["AlertExpBodyWithUid"] = "UID {2}: готово {0} из {1} экспедиций — можно забрать награды.",
        ["AlertTransTitle"] = "[{0}] Преобразователь готов!",
        ["AlertTransBody"] = "Параметрический преобразователь перезарядился и готов к использованию.",
        ["AlertTransBodyWithUid"] = "UID {0}: параметрический преобразователь перезарядился и готов к использованию.",
        ["AlertCoinTitle"] = "[{0}] Сокровищница обители полна!",
        ["AlertCoinThresholdTitle"] = "[{0}] Монеты обители накоплены",
        ["AlertCoinBody"] = "Накоплено {0} / {1} монет обители.",
        ["AlertHomeCoinBody"] = "UID {1}: сокровищница обители заполнена ({0})!",
        ["AlertHomeCoinThresholdBody"] = "UID {2}: накоплено {0} / {1} монет обители.",
        ["MenuDiscoverRoles"] = "↻ Найти все серверы по Cookie",
        ["MenuOpenSettings"] = "⚙ Настройки и вход в HoYoLAB...",
        ["DashboardNoData"] = "Нет данных. Нажмите ↻ для обновления.",
        ["DashboardLoading"] = "Загрузка ({0})...",
        ["DayAtTime"] = "{0} в {1:HH:mm}",
        ["InDuration"] = "через {0}",
        ["FullAtTime"] = "Полная в {0:HH:mm}",
        ["FullDayAtTime"] = "Полная {0} в {1:HH:mm}",
        ["OriginalResin"] = "Первородная смола",
        ["ResinFullyReplenished"] = "Полностью восстановлена",
        ["ResinCapReached"] = "Лимит достигнут",
        ["Commissions"] = "Поручения",
        ["CommissionsRemaining"] = "Осталось: {0}",
        ["RewardClaimed"] = "Награда получена",
        ["ClaimAtKatheryne"] = "Заберите у Катерины!",
        ["ClaimEpAndKatheryne"] = "Очки → к Катерине!",
        ["EncounterPointsShort"] = "Очки: {0}",
        ["RealmCurrency"] = "Обитель",
        ["CoffersFull"] = "Сокровищница полна",
        ["HomeCoinNotObtained"] = "Не получено",
        ["TeapotNotObtained"] = "Чайник не получен",
        ["BossDiscounts"] = "Скидка на боссов",
        ["DiscountedAttempts"] = "Попыток со скидкой",
        ["AllUsed"] = "Все использованы",
        ["Transformer"] = "Преобразователь",
        ["NotObtained"] = "Не получен",
        ["NotInInventory"] = "Нет в инвентаре",
        ["ReadyBang"] = "Готов!",
        ["ReadyToUse"] = "Можно использовать",
        ["Cooldown"] = "Перезарядка",
        ["Expeditions"] = "Экспедиции",
        ["ExpeditionsReadyCount"] = "{0} / {1} готово",
        ["ExpeditionIndex"] = "Экспедиция #{0}",
        ["NoActiveExpeditions"] = "Нет активных экспедиций",
        ["Completed"] = "Завершена",
        ["TemperThyselfTitle"] = "Долгий Путь совершенства",
        ["TemperThyselfWeekProgress"] = "Неделя {0} / {1}",
        ["TemperThyselfDaysProgress"] = "Дней за неделю: {0} / {1}",
        ["TemperThyselfTodayDone"] = "Сегодня: цель выполнена ✓",
        ["TemperThyselfTodayPending"] = "Сегодня: не выполнено",
        ["TemperThyselfWeekDone"] = "Недельная цель выполнена ✓",
        ["TemperThyselfRewardReady"] = "Можно забрать награду!",
        ["TemperThyselfCycleComplete"] = "Цикл завершён ✓",
        ["TemperThyselfStateCycleDone"] = "Статус: Все недели цикла завершены",
        ["TemperThyselfStateRewardReady"] = "Статус: Доступна награда в HoYoLAB / игре",
        ["TemperThyselfStateTodayDone"] = "Статус: Дневная цель на сегодня выполнена",
        ["TemperThyselfStateTodayPending"] = "Статус: Выполните 4 поручения и потратьте 120 смолы",
        ["TemperThyselfRemainingLine"] = "\nДо конца цикла: {0}",
        ["TemperThyselfTooltipBody"] = "Долгий Путь совершенства\nПрогресс цикла: неделя {0} из {1}\nДней на этой неделе: {2} из {3}\n{4}{5}",
        ["ArchonQuestTitle"] = "Задания Архонтов",
        ["ArchonQuestAllCompleted"] = "Все задания Архонтов выполнены",
        ["ArchonQuestCompletedBadge"] = "Выполнено ✓",
        ["ArchonQuestInProgress"] = "В процессе",
        ["ArchonQuestNotOpen"] = "Не открыто",
        ["ArchonQuestTooltipAllCompleted"] = "{0}\nСтатус: Все доступные задания Архонтов выполнены ✓",
        ["ArchonQuestTooltipItem"] = "• {0} ({1})",
        ["FooterCheckIn"] = "Отметка: {0} • {1:HH:mm:ss}",
        ["FooterUpdated"] = "Обновлено в {0:HH:mm:ss}",
        ["FooterMinimizeHint"] = "✕ — свернуть в трей",
        ["LoginPrompt"] = "Войдите в аккаунт HoYoLAB — Cookie подхватятся автоматически",
        ["LoginSwitchAccount"] = "Сменить аккаунт (выйти)",
        ["LoginGrabNow"] = "Забрать Cookie сейчас",
        ["LoginSessionCleared"] = "Сессия очищена. Войдите в нужный аккаунт HoYoLAB...",
        ["LoginWebViewErrorTitle"] = "Ошибка WebView2",
        ["LoginWebViewError"] = "Не удалось запустить встроенный браузер WebView2:\n{0}\n\nВы по-прежнему можете вставить Cookie вручную в окне настроек.",
        ["LoginTokensNotFound"] = "Токены авторизации еще не найдены — сначала выполните вход на странице.",
        ["LoginAlreadySignedIn"] = "Вы уже авторизованы. Нажмите «Забрать Cookie сейчас» или «Сменить аккаунт».",
        ["LoginSavedDataTitle"] = "Найдены сохранённые данные входа",
        ["LoginSavedDataDesc"] = "Обнаружена сохранённая сессия HoYoLAB. Выполнить новый вход или использовать сохранённые данные?",
        ["LoginNewSignIn"] = "Новый вход",
        ["LoginUseSaved"] = "Использовать сохранённые",
        ["TrayLogout"] = "Выйти из аккаунта",
        ["TraySettings"] = "Настройки",
        ["TrayHomeCoinEmpty"] = "Обитель: —",
        ["TrayHomeCoinNotObtained"] = "Обитель: не получено",
        ["TrayHomeCoinFull"] = "Обитель: {0}/{0} (полная)",
        ["TrayHomeCoinStatus"] = "Обитель: {0}/{1} (полн. {2} в {3:HH:mm}, через {4})",
        ["TrayTransformerEmpty"] = "Преобразователь: —",
        ["TrayTransformerNotObtained"] = "Преобразователь: не получен",
        ["TrayTransformerReady"] = "Преобразователь: готов!",
        ["TrayTransformerCooldown"] = "Преобразователь: через {0}",

        ["SettingsTitle"] = "Настройки",
        ["SettingsTabGeneral"] = "Общие и аккаунт",
        ["SettingsTabNotifications"] = "Уведомления",
        ["SettingsTabTray"] = "Трей и окно",
        ["SettingsTabAbout"] = "О приложении",
        ["AboutDeveloper"] = "Разработчик",
        ["AboutVersion"] = "Версия",
        ["AboutBuildDate"] = "Дата сборки",
        ["AboutLicense"] = "Лицензия",
        ["TrayBadgeModeLabel"] = "Счётчик на иконке в трее:",
        ["TrayBadgeResin"] = "Первородная смола",
        ["TrayBadgeHomeCoin"] = "Монеты обители",
        ["TrayBadgeCommissions"] = "Выполненные поручения",
        ["TrayBadgeNone"] = "Без цифр (только иконка)",
        ["TrayLeftClickLabel"] = "Клик ЛКМ по иконке в трее:",
        ["TrayClickToggle"] = "Открыть / скрыть окно",
        ["TrayClickRefresh"] = "Обновить данные",
        ["TrayDetailedTooltip"] = "Подробная подсказка при наведении на иконку",
        ["WindowHideOnDeactivate"] = "Скрывать окно при клике вне его",
        ["WindowTopMost"] = "Закрепить окно поверх других окон",
        ["AutoStartWindows"] = "Запускать вместе с Windows",
        ["SettingsServerUid"] = "Сервер / UID:",
        ["SettingsFind"] = "Найти",
        ["SettingsTheme"] = "Тема оформления:",
        ["ThemeSystem"] = "Системная (по умолчанию)",
        ["ThemeDark"] = "Тёмная",
        ["ThemeLight"] = "Светлая",
        ["SettingsLanguage"] = "Язык интерфейса:",
        ["LangSystem"] = "Системный (авто)",
        ["SettingsAutoCheckIn"] = "Автоматически забирать ежедневную отметку HoYoLAB",
        ["SettingsNotifyResin"] = "Уведомлять при смоле >=",
        ["SettingsResinUnit"] = "ед.",
        ["SettingsNotifyExp"] = "Уведомлять о завершении экспедиций",
        ["SettingsNotifyTrans"] = "Уведомлять о готовности преобразователя",
        ["SettingsNotifyCoin"] = "Уведомлять при монетах обители:",
        ["SettingsCoinUnit"] = "мон.",
        ["SettingsCookieLabel"] = "Cookie из HoYoLAB:",
        ["SettingsWebLogin"] = "Войти через HoYoLAB",
        ["SettingsSave"] = "Сохранить",
        ["SettingsCancel"] = "Отмена",
        ["TrayOpenDashboard"] = "Открыть панель мониторинга",
        ["TrayResinLoading"] = "Смола: загрузка...",
        ["TrayExtraEmpty"] = "Поручения: — | Экспедиции: —",
        ["TrayCheckInChecking"] = "Отметка HoYoLAB: проверка...",
        ["TrayServerSubmenu"] = "Сервер / Персонаж",
        ["TrayCopyUid"] = "Копировать UID",
        ["TrayUidCopiedBody"] = "UID {0} скопирован в буфер обмена.",
        ["TrayThemeSubmenu"] = "Тема оформления",
        ["TrayLangSubmenu"] = "Язык",
        ["TrayRefreshNow"] = "Обновить сейчас",
        ["TrayQuickLogin"] = "Войти в HoYoLAB...",
        ["TrayAutoStart"] = "Автозапуск с Windows",
        ["TrayExit"] = "Выход",
        ["TrayCheckInStatusMenu"] = "Отметка HoYoLAB: {0}{1}",
        ["TrayCheckInMakeUpMenu"] = "Отметка HoYoLAB: {0} • Пропущено: {1} дн. (нажмите, чтобы наверстать)",
        ["TrayCheckInMissedMenu"] = "Отметка HoYoLAB: {0}{1} • Пропущено: {2} дн.",
        ["TrayCheckInDisabledMenu"] = "Отметка HoYoLAB: автосбор выключен",
        ["TrayCheckInUnclaimedMenu"] = "Отметка HoYoLAB: не забрана (нажмите, чтобы забрать)",
        ["TrayCheckInErrorMenu"] = "Отметка HoYoLAB: ошибка (нажмите для повтора)",
        ["TrayKatheryneTooltipSuffix"] = " | Катерина!",
        ["BalloonCheckInClaimedTitle"] = "Ежедневная отметка HoYoLAB собрана!",
        ["BalloonCheckInClaimedBody"] = "День {0}{1} — награда отправлена на внутриигровую почту.",
        ["BalloonCheckInAlreadyTitle"] = "Ежедневная отметка HoYoLAB",
        ["BalloonCheckInAlreadyBody"] = "Сегодняшняя отметка уже получена (День {0}{1}).",
        ["BalloonCheckInErrorTitle"] = "Ошибка отметки HoYoLAB",
        ["BalloonCheckInMakeUpTitle"] = "Пропущенная отметка HoYoLAB восстановлена!",
        ["BalloonCheckInMakeUpBody"] = "Восстановлен День {0}{1}. Осталось пропущенных дней: {2}.",
        ["BalloonCheckInMakeUpLimitTitle"] = "Восстановление отметки HoYoLAB",
        ["BalloonCheckInMakeUpLimitBody"] = "Сейчас нет доступных попыток восстановления (лимит: 1 в день, 3 в месяц).",
        ["BalloonRolesUpdatedTitle"] = "Серверы HoYoLAB обновлены",
        ["BalloonRolesUpdatedBody"] = "Найдено персонажей: {0} ({1})",
        ["BalloonRolesSearchTitle"] = "Поиск серверов",
        ["BalloonRolesNotFound"] = "Дополнительные серверы на этом Cookie не найдены.",
        ["BalloonRolesErrorTitle"] = "Ошибка поиска серверов",
        ["TrayMissingCredsMenu"] = "Не заданы Cookie или UID",
        ["TrayMissingCredsTooltip"] = "Смола: требуется настройка",
        ["TrayMissingCredsError"] = "Не заданы Cookie или UID. Откройте настройки.",
        ["TrayConnErrorTooltip"] = "Смола: ошибка подключения",
        ["TrayApiErrorTooltip"] = "Ошибка HoYoLAB ({0})",
        ["TrayResinFullTooltip"] = "[{0}] Смола: {1}/{1} — заполнена!",
        ["TrayResinFullMenu"] = "[{0}] Смола: {1} / {1} (заполнена!)",
        ["TrayResinStatusMenu"] = "[{0}] Смола: {1} / {2} ({3} в {4:HH:mm}, через {5})",
        ["TrayResinStatusTooltip"] = "[{0}] Смола: {1}/{2} ({3} в {4:HH:mm})",
        ["TrayExtraLine"] = "Поручения: {0}/{1}  |  Экспедиции: {2}/{3}",
        ["TrayExtraLineWithEp"] = "Поручения: {0}/{1} (очки: {2})  |  Экспедиции: {3}/{4}",
        ["TrayExtraLineKatheryne"] = "⚠ Поручения: {0}/{1} (забрать у Катерины!)  |  Экспедиции: {2}/{3}",
        ["TrayExtraLineEpKatheryne"] = "⚠ Поручения: {0}+{1}/{2} (к Катерине!)  |  Экспедиции: {3}/{4}",
        ["BalloonRefreshSummary"] = "{0}\nПоручения: {1}/{2} • Экспедиции: {3}/{4}",
        ["BalloonMultiAlertTitle"] = "[{0}] Уведомления Genshin Impact Monitor",
        ["ProfileUidCopied"] = "Скопировано",
        ["CharSelectTitle"] = "Выбор персонажа",
        ["CharSelectServerLabel"] = "Сервер:",
        ["CharSelectConfirm"] = "Подтвердить",
        ["CharSelectRefresh"] = "↻ Обновить список",
        ["CharSelectSwitchAccount"] = "Сменить аккаунт",
        ["TabOverview"] = "Обзор",
        ["TabStatistics"] = "Статистика",
        ["TabAbyss"] = "Бездна",
        ["TabTheater"] = "Театр",
        ["TabOnslaught"] = "Натиск",
        ["StatSectionOverview"] = "Обзор и испытания",
        ["StatSectionExploration"] = "Исследование мира",
        ["StatSectionOculi"] = "Окулы",
        ["StatSectionChests"] = "Сундуки",
        ["StatActiveDays"] = "Дни активности",
        ["StatCharacters"] = "Персонажи",
        ["StatAchievements"] = "Достижения",
        ["StatSpiralAbyss"] = "Витая Бездна",
        ["StatMaxFriendship"] = "Макс. дружба",
        ["StatImaginariumTheater"] = "Театр «Воображариум»",
        ["StatTheaterAct"] = "Акт {0}",
        ["StatStygianOnslaught"] = "Мрачный натиск",
        ["StatWaypoints"] = "Точки телепортации",
        ["StatDomains"] = "Подземелья",
        ["StatAnemoculi"] = "Анемокули",
        ["StatGeoculi"] = "Геокулы",
        ["StatElectroculi"] = "Электрокулы",
        ["StatDendroculi"] = "Дендрокулы",
        ["StatHydroculi"] = "Гидрокулы",
        ["StatPyroculi"] = "Пирокулы",
        ["StatMoonoculi"] = "Лунокулы",
        ["StatCryoculi"] = "Криокулы",
        ["StatChestsTotal"] = "Всего: {0}",
        ["StatLuxuriousChests"] = "Роскошные",
        ["StatPreciousChests"] = "Драгоценные",
        ["StatExquisiteChests"] = "Богатые",
        ["StatCommonChests"] = "Обычные",
        ["StatRemarkableChests"] = "Удивительные",
        ["AbyssCurrentPeriod"] = "Текущий период",
        ["AbyssPreviousPeriod"] = "Предыдущий период",
        ["AbyssSectionOverview"] = "Обзор периода",
        ["AbyssSectionFloors"] = "Этажи Лунной спирали",
        ["AbyssSectionMostPlayed"] = "Часто используемые персонажи",
        ["AbyssSectionRecords"] = "Боевые рекорды",
        ["AbyssSectionChronicle"] = "Хроника по этажам",
        ["AbyssLeyLineDisordersHeader"] = "Аномалии артерий земли:",
        ["AbyssChamberTitle"] = "Зал {0}  ({1}-{0})",
        ["AbyssFirstHalf"] = "Первая половина",
        ["AbyssSecondHalf"] = "Вторая половина",
        ["AbyssDeepestDescent"] = "Глубочайший спуск",
        ["AbyssStarsEarned"] = "Звёзды Бездны",
        ["AbyssWinsBattles"] = "Победы / Бои",
        ["AbyssFloorLabel"] = "Этаж {0}",
        ["AbyssBattlesCount"] = "{0} боёв",
        ["AbyssNoRecords"] = "Нет записей за этот период",
        ["AbyssRecordStrongestStrike"] = "Сильнейший удар",
        ["AbyssRecordMostDefeats"] = "Больше всего побед",
        ["AbyssRecordMostDamageTaken"] = "Получено урона",
        ["AbyssRecordElementalSkills"] = "Элементальные навыки",
        ["AbyssRecordElementalBursts"] = "Взрывы стихии",
        ["TheaterCurrentSeason"] = "Текущий сезон",
        ["TheaterPreviousSeason"] = "Предыдущий сезон",
        ["TheaterSectionOverview"] = "Обзор сезона",
        ["TheaterSectionActs"] = "Прогресс по актам",
        ["TheaterSectionActChronicle"] = "Детали по актам",
        ["TheaterSectionActDetails"] = "Отряд и враги акту",
        ["TheaterActSquadHeader"] = "Отряд",
        ["TheaterActEnemiesHeader"] = "Враги",
        ["TheaterActBoonsHeader"] = "Чудесные благословения",
        ["TheaterActCachesHeader"] = "Таємные послания",
        ["TheaterTrialShort"] = "Пробн.",
        ["TheaterSupportShort"] = "Подд.",
        ["TheaterNoEnemies"] = "Нет данных о врагах",
        ["TheaterSectionPrincipalCast"] = "Основной состав",
        ["TheaterSectionRecords"] = "Рекорды выступления",
        ["TheaterSectionEnvisagedEchoes"] = "Эхо фантазии",
        ["TheaterEchoOpenShort"] = "Открыто",
        ["TheaterEchoObtainedTip"] = "Эхо получено ✓",
        ["TheaterEchoUnlockedTip"] = "Испытание открыто",
        ["TheaterEchoLockedTip"] = "Не открыто",
        ["TheaterEchoCharacterNotOwned"] = "Персонаж не получен",
        ["TheaterEchoRequirementsHint"] = "Требуется Ур. 90 и Дружба 8",
        ["TheaterEchoFriendshipShort"] = "Дружба {0}",
        ["TheaterEchoLevelFriendship"] = "Ур. {0} • Дружба {1}",
        ["TheaterBestAct"] = "Лучший акт",
        ["TheaterStellas"] = "Звёзды",
        ["TheaterArcanaChallenges"] = "Аркана",
        ["TheaterArcanaAct"] = "Аркана {0}",
        ["TheaterFlowersSpent"] = "Цветы",
        ["TheaterSupportingCast"] = "Поддержка",
        ["TheaterBorrowedByFriends"] = "Помощь друзьям",
        ["TheaterNoRecords"] = "Нет записей за этот сезон",
        ["TheaterRecordFastestAct"] = "Самый быстрый акт",
        ["TheaterRecordTotalTime"] = "Общее время",
        ["TheaterSecondsShort"] = "{0} сек",
        ["TheaterMinutesSecondsShort"] = "{0} мин {1:D2} сек",
        ["TheaterDiffEasy"] = "Лёгкий",
        ["TheaterDiffNormal"] = "Обычный",
        ["TheaterDiffHard"] = "Сложный",
        ["TheaterDiffVisionary"] = "Превосходный",
        ["TheaterDiffLunar"] = "Лунный",
        ["OnslaughtCurrentPeriod"] = "Текущий период",
        ["OnslaughtPreviousPeriod"] = "Предыдущий период",
        ["OnslaughtSectionOverview"] = "Обзор периода",
        ["OnslaughtSectionBosses"] = "Испытания боссов",
        ["OnslaughtDifficulty"] = "Сложность",
        ["OnslaughtTotalTime"] = "Общее время",
        ["OnslaughtStagesCleared"] = "Этапы",
        ["OnslaughtSoloMode"] = "Одиночный",
        ["OnslaughtCoopMode"] = "Совместный",
        ["OnslaughtNoRecords"] = "Нет записей за этот период",
        ["OnslaughtHighestDps"] = "Макс. урон в сек.",
        ["OnslaughtStrongestStrike"] = "Сильнейший удар",
        ["OnslaughtSecondsShort"] = "{0} сек",
        ["OnslaughtDiff1"] = "Обычный",
        ["OnslaughtDiff2"] = "Продвинутый",
        ["OnslaughtDiff3"] = "Сложный",
        ["OnslaughtDiff4"] = "Угрожающий",
        ["OnslaughtDiff5"] = "Бесстрашный",
        ["OnslaughtDiff6"] = "Неотвратимый",
        ["SettingsNotifyResinMultiple"] = "Уведомлять при кратности смолы:",
        ["BalloonResinMultipleTitle"] = "[{0}] Накоплена смола",
        ["BalloonResinMultipleMsg"] = "Первородная смола достигла {0} / {1} (кратно {2}).",
        ["TabEvents"] = "События",
        ["EventsOngoingTab"] = "Текущие ({0})",
        ["EventsUpcomingTab"] = "Скоро ({0})",
        ["EventsSectionBanners"] = "Молитвы событий",
        ["EventsSectionList"] = "События и испытания",
        ["EventsBannerCharacter"] = "Молитва события персонажа",
        ["EventsBannerWeapon"] = "Молитва события оружия",
        ["EventsBannerChronicled"] = "Молитва хроник",
        ["EventsTimeLeft"] = "Осталось {0}",
        ["EventsStartsIn"] = "Через {0}",
        ["EventsEnded"] = "Завершено",
        ["EventsCompletedBadge"] = "Завершено ✓",
        ["EventsNoOngoing"] = "Сейчас нет активных событий",
        ["EventsNoUpcoming"] = "Предстоящие события пока не анонсированы",
        ["EventsDoubleDropsLeft"] = "Двойные награды сегодня: {0}/{1}",
        ["EventsExploreProgress"] = "Исследование: {0}%",
        ["EventsSignProgress"] = "Отмечено: {0}/{1} дн.",
        ["EventsPermanent"] = "Постоянно",
        ["SettingsPromoCodeButton"] = "Ввести промокод...",
        ["PromoWindowTitle"] = "Активация промокода",
        ["PromoServerLabel"] = "Сервер / персонаж:",
        ["PromoCodeLabel"] = "Промокод:",
        ["PromoCodePlaceholder"] = "Введите промокод...",
        ["PromoRedeemButton"] = "Активировать",
        ["PromoCloseButton"] = "Закрыть",
        ["PromoResultTitle"] = "Промокод",
        ["PromoUnexpectedErrorTitle"] = "Непредвиденная ошибка",
        ["PromoUnexpectedErrorText"] = "При активации промокода произошла непредвиденная ошибка (возможно, сервер запросил капчу или устарела сессия).\n\nОткрыть официальный сайт Genshin Impact, чтобы ввести промокод напрямую?"
    };

    /// <summary>
    /// Registered under "uk" with "en-us" as its API code, so ApiLangCode reports "en-us" while
    /// Ukrainian is the UI language. SupportedLanguages places it after "English" and "Русский"
    /// because the sort compares native names ordinally and У comes after Р in Unicode. Like the
    /// other tables, it uses Ordinal keys, so they must match the English keys exactly, letter case
    /// included.
    /// </summary>
    [LanguageDefinition("uk", "Українська", "en-us")]
    private static Dictionary<string, string> CreateUk() => new(StringComparer.Ordinal)
    {
        ["AppTitle"] = "Genshin Impact Monitor",
        ["WindowsBuildUnsupported"] = "Для роботи Genshin Impact Monitor потрібна Windows 10 версії 22H2 (збірка {0}) або новіша.\n\nВаша поточна збірка Windows: {1}.\nБудь ласка, оновіть систему через «Центр оновлення Windows».",
        ["WelcomeLoginSubtitle"] = "Увійдіть в акаунт HoYoLAB, щоб відстежувати Смолу,\nдоручення, експедиції та статистику Genshin Impact.",
        ["WelcomeLoginButton"] = "Увійти в акаунт HoYoLAB",
        ["WelcomeLoginNote"] = "Авторизація відбувається через офіційний сайт HoYoLAB.\nДані сесії зберігаються локально в зашифрованому вигляді.",
        ["LoginWebViewRuntimeMissing"] = "У системі не знайдено компонент Microsoft Edge WebView2 Runtime, необхідний для входу в HoYoLAB.\n\nВідкрити офіційну сторінку завантаження Microsoft?",
        ["LoginWindowTitle"] = "Вхід у HoYoLAB — Автоотримання Cookie",
        ["LoginPromptHeader"] = "Увійдіть в акаунт HoYoLAB для автоматичної синхронізації даних",
        ["TrayLogin"] = "Увійти в HoYoLAB",
        ["LogoutButton"] = "Вийти з акаунта",
        ["LogoutConfirmTitle"] = "Вихід з акаунта",
        ["LogoutConfirmText"] = "Вийти з поточного акаунта HoYoLAB і повернутися до вікна входу?",
        ["AllServers"] = "Усі сервери",
        ["NoCharactersOnAccount"] = "На акаунті відсутні персонажі",
        ["NoCharactersOnAccountHint"] = "Переконайтеся, що ви увійшли в потрібний акаунт HoYoLAB,\nабо натисніть «Оновити список».",
        ["NoCharactersOnServer"] = "На обраному сервері немає персонажів",
        ["ApiErrorFallback"] = "Помилка API",
        ["ApiCaptchaHint"] = "HoYoLAB запросив капчу (відкрийте вхід у HoYoLAB у налаштуваннях)",
        ["ApiCookieExpiredHint"] = "Cookie застаріли — увійдіть знову через налаштування",
        ["ApiDailyNoteDisabledHint"] = "Увімкніть «Нотатки в реальному часі» для сервера {0}",
        ["ApiErrorCode"] = "Код {0}: {1}",
        ["NetworkError"] = "Помилка мережі: {0}",
        ["DateToday"] = "Сьогодні",
        ["DateTomorrow"] = "Завтра",
        ["DateInTwoDays"] = "Післязавтра",
        ["DateShortFormat"] = "dd.MM",
        ["DurationZeroMinutes"] = "0 хв",
        ["DurationHoursMinutes"] = "{0} год {1:D2} хв",
        ["DurationMinutesSeconds"] = "{0} хв {1:D2} сек",
        ["DurationMinutes"] = "{0} хв",
        ["ShortDaysHours"] = "{0} д {1} год",
        ["ShortHoursMinutes"] = "{0} год {1} хв",
        ["LevelShort"] = "Рів. {0}",
        ["CharacterLevelShort"] = "Рів. {0}",
        ["SettingsAuthHeader"] = "Акаунт HoYoLAB:",
        ["SettingsAuthConnected"] = "Авторизовано (Cookie збережено)",
        ["SettingsAuthNotConnected"] = "Вхід не виконано",
        ["SettingsManualToggleShow"] = "Ввести Cookie вручну ▾",
        ["SettingsManualToggleHide"] = "Сховати ручне введення ▴",
        ["CheckInNoCookie"] = "немає Cookie",
        ["CheckInErrorShort"] = "помилка",
        ["CheckInDoneNoDays"] = "Виконано ✓",
        ["CheckInDayDone"] = "День {0} ✓",
        ["CheckInCaptchaError"] = "HoYoLAB запросив капчу під час відмітки — відмітьтеся вручну в браузері.",
        ["CheckInNetworkError"] = "помилка мережі",
        ["CheckInWaiting"] = "очікування...",
        ["CheckInDisabled"] = "вимк.",
        ["CheckInUnclaimedShort"] = "Забрати відмітку",
        ["DashboardCheckInPrefix"] = "Відмітка",
        ["DashboardCheckInMissedSuffix"] = " • Пропущено: {0} дн.",
        ["DashboardCheckInMissedActionSuffix"] = " • Пропущено: {0} дн. (надолужити)",
        ["DashboardCheckInUnclaimedMissedSuffix"] = " (+пропущ.: {0})",
        ["CheckInTooltipHeader"] = "Щоденна відмітка HoYoLAB",
        ["CheckInTooltipSignedDays"] = "Відмічено цього місяця: День {0}",
        ["CheckInTooltipReward"] = "Нагорода: {0}",
        ["CheckInTooltipMissedDays"] = "Пропущено днів цього місяця: {0}",
        ["CheckInTooltipMakeUpAvailable"] = "Натисніть, щоб виконати завдання та надолужити пропущений день",
        ["CheckInTooltipMakeUpLimit"] = "Денний або місячний ліміт відновлення вичерпано (1/день, 3/міс.)",
        ["AlertResinTitle"] = "[{0}] Смола накопичилася!",
        ["AlertResinBody"] = "Зараз {0} із {1} од. (UID {2}).",
        ["AlertExpTitle"] = "[{0}] Усі експедиції завершено!",
        ["AlertExpBody"] = "Готово {0} із {1} експедицій — можна забрати нагороди.",
        ["AlertExpBodyWithUid"] = "UID {2}: готово {0} із {1} експедицій — можна забрати нагороди.",
        ["AlertTransTitle"] = "[{0}] Перетворювач готовий!",
        ["AlertTransBody"] = "Параметричний перетворювач перезарядився і готовий до використання.",
        ["AlertTransBodyWithUid"] = "UID {0}: параметричний перетворювач перезарядився і готовий до використання.",
        ["AlertCoinTitle"] = "[{0}] Скарбниця обителі повна!",
        ["AlertCoinThresholdTitle"] = "[{0}] Монети обителі накопичено",
        ["AlertCoinBody"] = "Накопичено {0} / {1} монет обителі.",
        ["AlertHomeCoinBody"] = "UID {1}: скарбниця обителі заповнена ({0})!",
        ["AlertHomeCoinThresholdBody"] = "UID {2}: накопичено {0} / {1} монет обителі.",
        ["MenuDiscoverRoles"] = "↻ Знайти всі сервери за Cookie",
        ["MenuOpenSettings"] = "⚙ Налаштування та вхід у HoYoLAB...",
        ["DashboardNoData"] = "Немає даних. Натисніть ↻ для оновлення.",
        ["DashboardLoading"] = "Завантаження ({0})...",
        ["DayAtTime"] = "{0} о {1:HH:mm}",
        ["InDuration"] = "через {0}",
        ["FullAtTime"] = "Повна о {0:HH:mm}",
        ["FullDayAtTime"] = "Повна {0} о {1:HH:mm}",
        ["OriginalResin"] = "Первородна смола",
        ["ResinFullyReplenished"] = "Повністю відновлено",
        ["ResinCapReached"] = "Ліміт досягнуто",
        ["Commissions"] = "Доручення",
        ["CommissionsRemaining"] = "Залишилося: {0}",
        ["RewardClaimed"] = "Нагороду отримано",
        ["ClaimAtKatheryne"] = "Заберіть у Катерини!",
        ["ClaimEpAndKatheryne"] = "Очки → до Катерини!",
        ["EncounterPointsShort"] = "Очки: {0}",
        ["RealmCurrency"] = "Обитель",
        ["CoffersFull"] = "Скарбниця повна",
        ["HomeCoinNotObtained"] = "Не отримано",
        ["TeapotNotObtained"] = "Чайник не отримано",
        ["BossDiscounts"] = "Знижка на босів",
        ["DiscountedAttempts"] = "Спроб зі знижкою",
        ["AllUsed"] = "Усі використано",
        ["Transformer"] = "Перетворювач",
        ["NotObtained"] = "Не отримано",
        ["NotInInventory"] = "Немає в інвентарі",
        ["ReadyBang"] = "Готовий!",
        ["ReadyToUse"] = "Можна використовувати",
        ["Cooldown"] = "Перезарядка",
        ["Expeditions"] = "Експедиції",
        ["ExpeditionsReadyCount"] = "{0} / {1} готово",
        ["ExpeditionIndex"] = "Експедиція #{0}",
        ["NoActiveExpeditions"] = "Немає активних експедицій",
        ["Completed"] = "Завершено",
        ["TemperThyselfTitle"] = "Довгий шлях досконалості",
        ["TemperThyselfWeekProgress"] = "Тиждень {0} / {1}",
        ["TemperThyselfDaysProgress"] = "Днів за тиждень: {0} / {1}",
        ["TemperThyselfTodayDone"] = "Сьогодні: ціль виконано ✓",
        ["TemperThyselfTodayPending"] = "Сьогодні: не виконано",
        ["TemperThyselfWeekDone"] = "Тижневу ціль виконано ✓",
        ["TemperThyselfRewardReady"] = "Можна забрати нагороду!",
        ["TemperThyselfCycleComplete"] = "Цикл завершено ✓",
        ["TemperThyselfStateCycleDone"] = "Статус: Усі тижні циклу завершено",
        ["TemperThyselfStateRewardReady"] = "Статус: Доступна нагорода в HoYoLAB / грі",
        ["TemperThyselfStateTodayDone"] = "Статус: Денну ціль на сьогодні виконано",
        ["TemperThyselfStateTodayPending"] = "Статус: Виконайте 4 доручення та витратьте 120 смоли",
        ["TemperThyselfRemainingLine"] = "\nДо кінця циклу: {0}",
        ["TemperThyselfTooltipBody"] = "Довгий шлях досконалості\nПрогрес циклу: тиждень {0} із {1}\nДнів цього тижня: {2} із {3}\n{4}{5}",
        ["ArchonQuestTitle"] = "Завдання Архонтів",
        ["ArchonQuestAllCompleted"] = "Усі завдання Архонтів виконано",
        ["ArchonQuestCompletedBadge"] = "Виконано ✓",
        ["ArchonQuestInProgress"] = "У процесі",
        ["ArchonQuestNotOpen"] = "Не відкрито",
        ["ArchonQuestTooltipAllCompleted"] = "{0}\nСтатус: Усі доступні завдання Архонтів виконано ✓",
        ["ArchonQuestTooltipItem"] = "• {0} ({1})",
        ["FooterCheckIn"] = "Відмітка: {0} • {1:HH:mm:ss}",
        ["FooterUpdated"] = "Оновлено о {0:HH:mm:ss}",
        ["FooterMinimizeHint"] = "✕ — згорнути в трей",
        ["LoginPrompt"] = "Увійдіть в акаунт HoYoLAB — Cookie підхопляться автоматично",
        ["LoginSwitchAccount"] = "Змінити акаунт (вийти)",
        ["LoginGrabNow"] = "Забрати Cookie зараз",
        ["LoginSessionCleared"] = "Сесію очищено. Увійдіть у потрібний акаунт HoYoLAB...",
        ["LoginWebViewErrorTitle"] = "Помилка WebView2",
        ["LoginWebViewError"] = "Не вдалося запустити вбудований браузер WebView2:\n{0}\n\nВи все ще можете вставити Cookie вручну у вікні налаштування.",
        ["LoginTokensNotFound"] = "Токени авторизації ще не знайдено — спочатку виконайте вхід на сторінці.",
        ["LoginAlreadySignedIn"] = "Ви вже авторизовані. Натисніть «Забрати Cookie зараз» або «Змінити акаунт».",
        ["LoginSavedDataTitle"] = "Знайдено збережені дані входу",
        ["LoginSavedDataDesc"] = "Виявлено збережену сесію HoYoLAB. Виконати новий вхід чи використати збережені дані?",
        ["LoginNewSignIn"] = "Новий вхід",
        ["LoginUseSaved"] = "Використати збережені",
        ["TrayLogout"] = "Вийти з акаунта",
        ["TraySettings"] = "Налаштування",
        ["TrayHomeCoinEmpty"] = "Обитель: —",
        ["TrayHomeCoinNotObtained"] = "Обитель: не отримано",
        ["TrayHomeCoinFull"] = "Обитель: {0}/{0} (повна)",
        ["TrayHomeCoinStatus"] = "Обитель: {0}/{1} (повн. {2} о {3:HH:mm}, через {4})",
        ["TrayTransformerEmpty"] = "Перетворювач: —",
        ["TrayTransformerNotObtained"] = "Перетворювач: не отримано",
        ["TrayTransformerReady"] = "Перетворювач: готовий!",
        ["TrayTransformerCooldown"] = "Перетворювач: через {0}",

        ["SettingsTitle"] = "Налаштування",
        ["SettingsTabGeneral"] = "Загальні та акаунт",
        ["SettingsTabNotifications"] = "Сповіщення",
        ["SettingsTabTray"] = "Трей і вікно",
        ["SettingsTabAbout"] = "Про застосунок",
        ["AboutDeveloper"] = "Розробник",
        ["AboutVersion"] = "Версія",
        ["AboutBuildDate"] = "Дата збірки",
        ["AboutLicense"] = "Ліцензія",
        ["TrayBadgeModeLabel"] = "Лічильник на іконці в треї:",
        ["TrayBadgeResin"] = "Первородна смола",
        ["TrayBadgeHomeCoin"] = "Монети обителі",
        ["TrayBadgeCommissions"] = "Виконані доручення",
        ["TrayBadgeNone"] = "Без цифр (лише іконка)",
        ["TrayLeftClickLabel"] = "Клік ЛКМ по іконці в треї:",
        ["TrayClickToggle"] = "Відкрити / приховати вікно",
        ["TrayClickRefresh"] = "Оновити дані",
        ["TrayDetailedTooltip"] = "Детальна підказка при наведенні на іконку",
        ["WindowHideOnDeactivate"] = "Приховувати вікно при кліку поза ним",
        ["WindowTopMost"] = "Закріпити вікно поверх інших вікон",
        ["AutoStartWindows"] = "Запускати разом із Windows",
        ["SettingsServerUid"] = "Сервер / UID:",
        ["SettingsFind"] = "Знайти",
        ["SettingsTheme"] = "Тема оформлення:",
        ["ThemeSystem"] = "Системна (за замовчуванням)",
        ["ThemeDark"] = "Темна",
        ["ThemeLight"] = "Світла",
        ["SettingsLanguage"] = "Мова інтерфейсу:",
        ["LangSystem"] = "Системна (авто)",
        ["SettingsAutoCheckIn"] = "Автоматично забирати щоденну відмітку HoYoLAB",
        ["SettingsNotifyResin"] = "Сповіщати при смолі >=",
        ["SettingsResinUnit"] = "од.",
        ["SettingsNotifyExp"] = "Сповіщати про завершення експедицій",
        ["SettingsNotifyTrans"] = "Сповіщати про готовність перетворювача",
        ["SettingsNotifyCoin"] = "Сповіщати при монетах обителі:",
        ["SettingsCoinUnit"] = "мон.",
        ["SettingsCookieLabel"] = "Cookie з HoYoLAB:",
        ["SettingsWebLogin"] = "Увійти через HoYoLAB",
        ["SettingsSave"] = "Зберегти",
        ["SettingsCancel"] = "Скасувати",
        ["TrayOpenDashboard"] = "Відкрити панель моніторингу",
        ["TrayResinLoading"] = "Смола: завантаження...",
        ["TrayExtraEmpty"] = "Доручення: — | Експедиції: —",
        ["TrayCheckInChecking"] = "Відмітка HoYoLAB: перевірка...",
        ["TrayServerSubmenu"] = "Сервер / Персонаж",
        ["TrayCopyUid"] = "Скопіювати UID",
        ["TrayUidCopiedBody"] = "UID {0} скопійовано до буфера обміну.",
        ["TrayThemeSubmenu"] = "Тема оформлення",
        ["TrayLangSubmenu"] = "Мова",
        ["TrayRefreshNow"] = "Оновити зараз",
        ["TrayQuickLogin"] = "Увійти в HoYoLAB...",
        ["TrayAutoStart"] = "Автозапуск із Windows",
        ["TrayExit"] = "Вихід",
        ["TrayCheckInStatusMenu"] = "Відмітка HoYoLAB: {0}{1}",
        ["TrayCheckInMakeUpMenu"] = "Відмітка HoYoLAB: {0} • Пропущено: {1} дн. (натисніть, щоб надолужити)",
        ["TrayCheckInMissedMenu"] = "Відмітка HoYoLAB: {0}{1} • Пропущено: {2} дн.",
        ["TrayCheckInDisabledMenu"] = "Відмітка HoYoLAB: автозбір вимкнено",
        ["TrayCheckInUnclaimedMenu"] = "Відмітка HoYoLAB: не забрано (натисніть, щоб забрати)",
        ["TrayCheckInErrorMenu"] = "Відмітка HoYoLAB: помилка (натисніть для повтору)",
        ["TrayKatheryneTooltipSuffix"] = " | Катерина!",
        ["BalloonCheckInClaimedTitle"] = "Щоденну відмітку HoYoLAB зібрано!",
        ["BalloonCheckInClaimedBody"] = "День {0}{1} — нагороду надіслано на внутрішньоігрову пошту.",
        ["BalloonCheckInAlreadyTitle"] = "Щоденна відмітка HoYoLAB",
        ["BalloonCheckInAlreadyBody"] = "Сьогоднішню відмітку вже отримано (День {0}{1}).",
        ["BalloonCheckInErrorTitle"] = "Помилка відмітки HoYoLAB",
        ["BalloonCheckInMakeUpTitle"] = "Пропущену відмітку HoYoLAB відновлено!",
        ["BalloonCheckInMakeUpBody"] = "Відновлено День {0}{1}. Залишилося пропущених днів: {2}.",
        ["BalloonCheckInMakeUpLimitTitle"] = "Відновлення відмітки HoYoLAB",
        ["BalloonCheckInMakeUpLimitBody"] = "Зараз немає доступних спроб відновлення (ліміт: 1 на день, 3 на місяць).",
        ["BalloonRolesUpdatedTitle"] = "Сервери HoYoLAB оновлено",
        ["BalloonRolesUpdatedBody"] = "Знайдено персонажів: {0} ({1})",
        ["BalloonRolesSearchTitle"] = "Пошук серверів",
        ["BalloonRolesNotFound"] = "Додаткових серверів на цьому Cookie не знайдено.",
        ["BalloonRolesErrorTitle"] = "Помилка пошуку серверів",
        ["TrayMissingCredsMenu"] = "Не задано Cookie або UID",
        ["TrayMissingCredsTooltip"] = "Смола: потрібне налаштування",
        ["TrayMissingCredsError"] = "Не задано Cookie або UID. Відкрийте налаштування.",
        ["TrayConnErrorTooltip"] = "Смола: помилка підключення",
        ["TrayApiErrorTooltip"] = "Помилка HoYoLAB ({0})",
        ["TrayResinFullTooltip"] = "[{0}] Смола: {1}/{1} — заповнена!",
        ["TrayResinFullMenu"] = "[{0}] Смола: {1} / {1} (заповнена!)",
        ["TrayResinStatusMenu"] = "[{0}] Смола: {1} / {2} ({3} о {4:HH:mm}, через {5})",
        ["TrayResinStatusTooltip"] = "[{0}] Смола: {1}/{2} ({3} о {4:HH:mm})",
        ["TrayExtraLine"] = "Доручення: {0}/{1}  |  Експедиції: {2}/{3}",
        ["TrayExtraLineWithEp"] = "Доручення: {0}/{1} (очки: {2})  |  Експедиції: {3}/{4}",
        ["TrayExtraLineKatheryne"] = "⚠ Доручення: {0}/{1} (забрати у Катерини!)  |  Експедиції: {2}/{3}",
        ["TrayExtraLineEpKatheryne"] = "⚠ Доручення: {0}+{1}/{2} (до Катерини!)  |  Експедиції: {3}/{4}",
        ["BalloonRefreshSummary"] = "{0}\nДоручення: {1}/{2} • Експедиції: {3}/{4}",
        ["BalloonMultiAlertTitle"] = "[{0}] Сповіщення Genshin Impact Monitor",
        ["ProfileUidCopied"] = "Скопійовано",
        ["CharSelectTitle"] = "Вибір персонажа",
        ["CharSelectServerLabel"] = "Сервер:",
        ["CharSelectConfirm"] = "Підтвердити",
        ["CharSelectRefresh"] = "↻ Оновити список",
        ["CharSelectSwitchAccount"] = "Змінити акаунт",
        ["TabOverview"] = "Огляд",
        ["TabStatistics"] = "Статистика",
        ["TabAbyss"] = "Безодня",
        ["TabTheater"] = "Театр",
        ["TabOnslaught"] = "Натиск",
        ["StatSectionOverview"] = "Огляд і випробування",
        ["StatSectionExploration"] = "Дослідження світу",
        ["StatSectionOculi"] = "Окули",
        ["StatSectionChests"] = "Скрині",
        ["StatActiveDays"] = "Дні активності",
        ["StatCharacters"] = "Персонажі",
        ["StatAchievements"] = "Досягнення",
        ["StatSpiralAbyss"] = "Кручена Безодня",
        ["StatMaxFriendship"] = "Макс. дружба",
        ["StatImaginariumTheater"] = "Театр «Уявляріум»",
        ["StatTheaterAct"] = "Акт {0}",
        ["StatStygianOnslaught"] = "Похмурий натиск",
        ["StatWaypoints"] = "Точки телепортації",
        ["StatDomains"] = "Підземелля",
        ["StatAnemoculi"] = "Анемокули",
        ["StatGeoculi"] = "Геокули",
        ["StatElectroculi"] = "Електрокули",
        ["StatDendroculi"] = "Дендрокули",
        ["StatHydroculi"] = "Гідрокули",
        ["StatPyroculi"] = "Пірокули",
        ["StatMoonoculi"] = "Місяцекули",
        ["StatCryoculi"] = "Кріокули",
        ["StatChestsTotal"] = "Усього: {0}",
        ["StatLuxuriousChests"] = "Розкішні",
        ["StatPreciousChests"] = "Дорогоцінні",
        ["StatExquisiteChests"] = "Багаті",
        ["StatCommonChests"] = "Звичайні",
        ["StatRemarkableChests"] = "Дивовижні",
        ["AbyssCurrentPeriod"] = "Поточний період",
        ["AbyssPreviousPeriod"] = "Попередній період",
        ["AbyssSectionOverview"] = "Огляд періоду",
        ["AbyssSectionFloors"] = "Поверхи Місячної спіралі",
        ["AbyssSectionMostPlayed"] = "Найчастіше використовувані персонажі",
        ["AbyssSectionRecords"] = "Бойові рекорди",
        ["AbyssSectionChronicle"] = "Хроніка за поверхами",
        ["AbyssLeyLineDisordersHeader"] = "Аномалії артерій землі:",
        ["AbyssChamberTitle"] = "Зала {0}  ({1}-{0})",
        ["AbyssFirstHalf"] = "Перша половина",
        ["AbyssSecondHalf"] = "Друга половина",
        ["AbyssDeepestDescent"] = "Найглибший спуск",
        ["AbyssStarsEarned"] = "Зірки Безодні",
        ["AbyssWinsBattles"] = "Перемоги / Бої",
        ["AbyssFloorLabel"] = "Поверх {0}",
        ["AbyssBattlesCount"] = "{0} боїв",
        ["AbyssNoRecords"] = "Немає записів за цей період",
        ["AbyssRecordStrongestStrike"] = "Найсильніший удар",
        ["AbyssRecordMostDefeats"] = "Найбільше перемог",
        ["AbyssRecordMostDamageTaken"] = "Отримано шкоди",
        ["AbyssRecordElementalSkills"] = "Елементальні навички",
        ["AbyssRecordElementalBursts"] = "Вибухи стихії",
        ["TheaterCurrentSeason"] = "Поточний сезон",
        ["TheaterPreviousSeason"] = "Попередній сезон",
        ["TheaterSectionOverview"] = "Огляд сезону",
        ["TheaterSectionActs"] = "Прогрес за актами",
        ["TheaterSectionActChronicle"] = "Деталі за актами",
        ["TheaterSectionActDetails"] = "Загін і вороги акту",
        ["TheaterActSquadHeader"] = "Загін",
        ["TheaterActEnemiesHeader"] = "Вороги",
        ["TheaterActBoonsHeader"] = "Чудесні благословення",
        ["TheaterActCachesHeader"] = "Таємні послання",
        ["TheaterTrialShort"] = "Пробн.",
        ["TheaterSupportShort"] = "Підтр.",
        ["TheaterNoEnemies"] = "Немає даних про ворогів",
        ["TheaterSectionPrincipalCast"] = "Основний склад",
        ["TheaterSectionRecords"] = "Рекорди виступу",
        ["TheaterSectionEnvisagedEchoes"] = "Відлуння фантазії",
        ["TheaterEchoOpenShort"] = "Відкрито",
        ["TheaterEchoObtainedTip"] = "Відлуння отримано ✓",
        ["TheaterEchoUnlockedTip"] = "Випробування відкрито",
        ["TheaterEchoLockedTip"] = "Не відкрито",
        ["TheaterEchoCharacterNotOwned"] = "Персонажа не отримано",
        ["TheaterEchoRequirementsHint"] = "Потрібен Рів. 90 і Дружба 8",
        ["TheaterEchoFriendshipShort"] = "Дружба {0}",
        ["TheaterEchoLevelFriendship"] = "Рів. {0} • Дружба {1}",
        ["TheaterBestAct"] = "Найкращий акт",
        ["TheaterStellas"] = "Зірки",
        ["TheaterArcanaChallenges"] = "Аркана",
        ["TheaterArcanaAct"] = "Аркана {0}",
        ["TheaterFlowersSpent"] = "Квіти",
        ["TheaterSupportingCast"] = "Підтримка",
        ["TheaterBorrowedByFriends"] = "Допомога друзям",
        ["TheaterNoRecords"] = "Немає записів за цей сезон",
        ["TheaterRecordFastestAct"] = "Найшвидший акт",
        ["TheaterRecordTotalTime"] = "Загальний час",
        ["TheaterSecondsShort"] = "{0} сек",
        ["TheaterMinutesSecondsShort"] = "{0} хв {1:D2} сек",
        ["TheaterDiffEasy"] = "Легкий",
        ["TheaterDiffNormal"] = "Звичайний",
        ["TheaterDiffHard"] = "Складний",
        ["TheaterDiffVisionary"] = "Чудовий",
        ["TheaterDiffLunar"] = "Місячний",
        ["OnslaughtCurrentPeriod"] = "Поточний період",
        ["OnslaughtPreviousPeriod"] = "Попередній період",
        ["OnslaughtSectionOverview"] = "Огляд періоду",
        ["OnslaughtSectionBosses"] = "Випробування босів",
        ["OnslaughtDifficulty"] = "Складність",
        ["OnslaughtTotalTime"] = "Загальний час",
        ["OnslaughtStagesCleared"] = "Етапи",
        ["OnslaughtSoloMode"] = "Одиночний",
        ["OnslaughtCoopMode"] = "Спільний",
        ["OnslaughtNoRecords"] = "Немає записів за цей період",
        ["OnslaughtHighestDps"] = "Макс. шкода за сек.",
        ["OnslaughtStrongestStrike"] = "Найсильніший удар",
        ["OnslaughtSecondsShort"] = "{0} сек",
        ["OnslaughtDiff1"] = "Звичайний",
        ["OnslaughtDiff2"] = "Просунутий",
        ["OnslaughtDiff3"] = "Складний",
        ["OnslaughtDiff4"] = "Загрозливий",
        ["OnslaughtDiff5"] = "Безстрашний",
        ["OnslaughtDiff6"] = "Невідворотний",
        ["SettingsNotifyResinMultiple"] = "Сповіщати при кратності смоли:",
        ["BalloonResinMultipleTitle"] = "[{0}] Накопичена смола",
        ["BalloonResinMultipleMsg"] = "Первородна смола досягла {0} / {1} (кратно {2}).",
        ["TabEvents"] = "Події",
        ["EventsOngoingTab"] = "Поточні ({0})",
        ["EventsUpcomingTab"] = "Незабаром ({0})",
        ["EventsSectionBanners"] = "Молитви подій",
        ["EventsSectionList"] = "Події та випробування",
        ["EventsBannerCharacter"] = "Молитва події персонажа",
        ["EventsBannerWeapon"] = "Молитва події зброї",
        ["EventsBannerChronicled"] = "Молитва хронік",
        ["EventsTimeLeft"] = "Залишилося {0}",
        ["EventsStartsIn"] = "Через {0}",
        ["EventsEnded"] = "Завершено",
        ["EventsCompletedBadge"] = "Завершено ✓",
        ["EventsNoOngoing"] = "Зараз немає активних подій",
        ["EventsNoUpcoming"] = "Майбутні події поки не анонсовано",
        ["EventsDoubleDropsLeft"] = "Подвійні нагороди сьогодні: {0}/{1}",
        ["EventsExploreProgress"] = "Дослідження: {0}%",
        ["EventsSignProgress"] = "Відмічено: {0}/{1} дн.",
        ["EventsPermanent"] = "Постійно",
        ["SettingsPromoCodeButton"] = "Ввести промокод...",
        ["PromoWindowTitle"] = "Активація промокода",
        ["PromoServerLabel"] = "Сервер / персонаж:",
        ["PromoCodeLabel"] = "Промокод:",
        ["PromoCodePlaceholder"] = "Введіть промокод...",
        ["PromoRedeemButton"] = "Активувати",
        ["PromoCloseButton"] = "Закрити",
        ["PromoResultTitle"] = "Промокод",
        ["PromoUnexpectedErrorTitle"] = "Непередбачена помилка",
        ["PromoUnexpectedErrorText"] = "Під час активації промокода сталася непередбачена помилка (можливо, сервер запросив капчу або застаріла сесія).\n\nВідкрити офіційний сайт Genshin Impact, щоб ввести промокод напряму?"
    };
}
