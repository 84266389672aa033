/*
 * Runs ScriptParser over a CommandInvoker bound to a small Commands object whose attributed
 * methods record their arguments in Calls, so each test compares that list with the typed values a
 * script should produce. Covers unescaping, quoting, defaults, culture-independent numbers,
 * awaited async commands and both kinds of failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

/// <summary>ScriptParser over CommandInvoker.</summary>
public class ScriptEngineTests
{
    /// <summary>
    /// Only [GameCommand] methods are reachable; Mix is exposed under its attribute name instead of
    /// Anything, and NotACommand shows an unattributed method is not found.
    /// </summary>
    class Commands
    {
        public readonly List<object> Calls = new();
        [GameCommand] public void Say(string name, string text) => Calls.AddRange(new object[] { name, text });
        [GameCommand("Mix")] public void Anything(int i, float f, bool b) => Calls.AddRange(new object[] { i, f, b });
        [GameCommand] public void Wait(string what, float seconds = 2f) => Calls.AddRange(new object[] { what, seconds });
        [GameCommand] public async Task Sleep(int ms) { await Task.Delay(ms); Calls.Add("slept"); }
        public void NotACommand() { }
    }

    readonly Commands target = new();
    readonly CommandInvoker invoker;
    readonly ScriptParser parser;

    public ScriptEngineTests()
    {
        // Cleared so the awaits in the async test do not depend on a synchronization context left
        // on the test thread.
        SynchronizationContext.SetSynchronizationContext(null);
        invoker = new CommandInvoker(target);
        parser = new ScriptParser(invoker);
    }

    [Fact]
    public void ArgumentsAreTypedAndQuotedStringsUnescaped()
    {
        parser.ExecuteScript(new[] { "Say(\"Hana\", \"She said \\\"hi, you\\\"\\nthen left\")", "", "Mix(3, 2.5, true)" });
        Assert.Equal(new object[] { "Hana", "She said \"hi, you\"\nthen left", 3, 2.5f, true }, target.Calls);
    }

    [Fact]
    public void QuotedParenthesesAndEndQuotesStayAndLeftOutDefaultsAreTaken()
    {
        // The first line carries a second call after the closing parenthesis that never runs: only
        // "Hana" and "I (think) so." reach Calls.
        parser.ExecuteScript(new[] { "Say(\"Hana\", \"I (think) so.\") Say(\"\", \"unused\")", "Say(\"\", \"\\\"Hi!\\\" she said, \\\"bye\\\"\")", "Wait(\"rain\")" });
        Assert.Equal(new object[] { "Hana", "I (think) so.", "", "\"Hi!\" she said, \"bye\"", "rain", 2f }, target.Calls);
        Assert.Throws<ArgumentException>(() => parser.ExecuteLine("Mix(3)"));
    }

    [Fact]
    public void NumbersReadTheSameOnADeviceWithCommaDecimals()
    {
        var culture = CultureInfo.CurrentCulture;
        // German culture writes 2.5 as 2,5, so reading 2.5 as 2.5f here shows numbers are parsed
        // independently of culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { parser.ExecuteLine("Mix(-3, 2.5, false)"); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(new object[] { -3, 2.5f, false }, target.Calls);
    }

    [Fact]
    public async Task AsyncCommandsAreAwaited()
    {
        await invoker.InvokeAsync("Sleep", 20);
        // Sleep adds only after its delay, so a single entry proves InvokeAsync waited.
        Assert.Equal("slept", Assert.Single(target.Calls));
    }

    [Fact]
    public void ALineWithoutACommandIsAParseErrorAndAnUnknownCommandThrows()
    {
        var logged = new List<string>();
        Action<UnityEngine.LogType, string> onLog = (t, m) => logged.Add(m);
        UnityEngine.Debug.Logged += onLog;
        // Text without a command is logged as a parse error, not thrown.
        try { parser.ExecuteLine("just words"); }
        finally { UnityEngine.Debug.Logged -= onLog; }
        Assert.Equal("Parse error at just words", Assert.Single(logged));
        Assert.Equal("Command 'NotACommand' not found.", Assert.Throws<Exception>(() => parser.ExecuteLine("NotACommand()")).Message);
    }
}
