/*
 * Checks what PluginContext.Initialize leaves behind under the test host: the NewPay settings and
 * the logger level, how the Serilog logger's events land in the Front log as level-prefixed lines,
 * and a Registry write followed by a read. Each test starts from Host.Start, so the log list holds
 * only that test's lines.
 */
using Serilog.Events;
using System;
using Xunit;

namespace Plugin.App.Tests
{
    public class PluginContextTests
    {
        public PluginContextTests() => Host.Start();

        [Fact]
        public void ContextIsSetUpFromBothConfigs()
        {
            // Initialize has already filled FpsConfig; this server is the address the NewPay tests
            // start their servers on.
            Assert.Equal("http://127.0.0.1:5088/", PluginContext.FpsConfig.Server);
            Assert.Equal("machine-token", PluginContext.FpsConfig.MachineToken);
            Assert.True(PluginContext.FpsConfig.ManualPayment);
            Assert.True(PluginContext.Logger.IsEnabled(LogEventLevel.Information));
        }

        [Fact]
        public void SinkSendsEachLevelToMatchingIikoMethod()
        {
            // The template renders with its property, so the placeholder becomes 1, and the line
            // then gets the exception's type name and message appended.
            PluginContext.Logger.Error(new InvalidOperationException("сбой"), "Ошибка {Number}", 1);
            PluginContext.Logger.Error("Ошибка");
            PluginContext.Logger.Information("Сведения");
            PluginContext.Logger.Warning("Предупреждение");

            // Each event becomes one line, in the order logged: Error with or without an exception
            // as ERROR, Information as INFO and Warning as WARN.
            Assert.Equal(new[] { "ERROR Ошибка 1 InvalidOperationException: сбой", "ERROR Ошибка", "INFO Сведения", "WARN Предупреждение" }, Host.Front.Log.Lines);
        }

        [Fact]
        public void RegistryReadsBackWrittenValue()
        {
            var registry = new Registry.Registry();
            registry.WriteRegistryValue("Version", "1.2.3");
            // Reads back the value just written rather than the second argument.
            Assert.Equal("1.2.3", registry.ReadRegistryValue("Version", "нет"));
        }
    }
}
