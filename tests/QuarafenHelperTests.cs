/*
 * Exercises the ad SDK's helper utilities and its settings file. It covers MD5 hashing and its
 * developer-level log line, dash-to-camel-case JSON conversion, VAST tracking parsing, and saving,
 * validating and loading UserConfiguration. The constructor resets the host, sets Warn verbosity
 * and clears UserConfiguration's cached file name and path through reflection, so each test
 * resolves the settings file afresh.
 */
using System.IO;
using System.Reflection;
using Quarafen.Internal;
using UnityEngine;
using Xunit;

public class QuarafenHelperTests
{
    public QuarafenHelperTests()
    {
        UnityHost.Reset();
        QuarafenLogger.logVerbosity = Verbosity.Warn;
        foreach (var name in new[] { "_fullFileName", "_fullFilePath" })
            typeof(UserConfiguration).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    static string SettingsFile { get { return Application.streamingAssetsPath + "/Quarafen/QuarafenSettings.json"; } }

    [Fact]
    public void Q6_Helpers()
    {
        // Developer verbosity is what makes GetMd5Hash log its input and result.
        QuarafenLogger.logVerbosity = Verbosity.Developer;
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", QuarafenUtils.GetMd5Hash("abc"));
        Assert.Contains("[Quarafen] Generated Md5[900150983cd24fb0d6963f7d28e17f72] from input [abc]", UnityHost.Logs);
        // Keys lose their dashes and become camelCase, while string values are only lower-cased:
        // ad-type becomes adType, but Video-Ad becomes video-ad. Numbers pass through unchanged.
        Assert.Equal("{\"adType\":\"video-ad\",\"requestTimeoutMs\":500}",
            QuarafenUtils.ConvertDashToCamelCase("{\"ad-type\":\"Video-Ad\",\"request-timeout-ms\":500}"));

        // Save writes the file and the suppression setter updates it. The reloaded copy therefore
        // carries both keys and suppressPlayerWarning, while suppressMrWarning keeps its default
        // false.
        new UserConfiguration { apiKey = "key", appId = "app" }.Save();
        UserConfiguration.SetPlayerWarningSuppression(true);
        var loaded = UserConfiguration.EditorLoadFileOrDefault();
        Assert.Equal("key", loaded.apiKey);
        Assert.Equal("app", loaded.appId);
        Assert.True(loaded.suppressPlayerWarning);
        Assert.False(loaded.suppressMrWarning);

        PlatformServices.Initialize();
        // This platform has no local notifications, so SendNotification only logs a warning.
        PlatformServices.SendNotification("Reef", "Visit the reef", "http://example.com");
        Assert.Contains("Warning: [Quarafen] Current platform doesn't support local notifications", UnityHost.Logs);
    }

    [Fact]
    public void CamelCaseKeepsValuesUntilAnUnquotedCommaAndMd5LogsOnlyForDevelopers()
    {
        // A comma inside a quoted value does not end it, so the whole value is kept and
        // lower-cased.
        Assert.Equal("{\"gazeMinSize\":\"buy-now, save-big\",\"minDot\":0.5}",
            QuarafenUtils.ConvertDashToCamelCase("{\"Gaze-Min-Size\":\"Buy-Now, Save-Big\",\"min-dot\":0.5}"));
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", QuarafenUtils.GetMd5Hash(""));
        // At the default Warn level, hashing writes nothing to the log.
        Assert.Empty(UnityHost.Logs);
    }

    [Fact]
    public void VastParserTakesTheLinearCreativesOwnTracking()
    {
        // Although the Companion creative comes first, the creativeView URI must come from the
        // Linear creative's own tracking events.
        var vast = VastParser.Parse("<VAST><Ad><InLine><Creatives>"
            + "<Creative><CompanionAds><Companion><TrackingEvents><Tracking event=\"creativeView\">companion</Tracking></TrackingEvents></Companion></CompanionAds></Creative>"
            + "<Creative><Linear><TrackingEvents><Tracking event=\"creativeView\">linear</Tracking></TrackingEvents></Linear></Creative>"
            + "</Creatives></InLine></Ad></VAST>");
        Assert.Equal("linear", vast.trackingUris[VastEventType.CreativeView]);
    }

    [Fact]
    public void ValidateCreatesOrCompletesTheSettingsFile()
    {
        // With no file, the loader returns defaults with an empty apiKey, and validation writes
        // those defaults as JSON.
        Assert.Equal("", UserConfiguration.EditorLoadFileOrDefault().apiKey);
        UserConfiguration.ValidateUserSettings();
        var created = File.ReadAllText(SettingsFile);
        Assert.Equal(JsonUtility.ToJson(new UserConfiguration()), created);

        // A partial file is completed with the missing default fields while keeping the values it
        // already holds.
        File.WriteAllText(SettingsFile, "{\"apiKey\":\"old\",\"suppressMrWarning\":true}");
        UserConfiguration.ValidateUserSettings();
        Assert.Equal(JsonUtility.ToJson(new UserConfiguration { apiKey = "old", suppressMrWarning = true }), File.ReadAllText(SettingsFile));

        // Clearing the flag rewrites the file without losing apiKey.
        UserConfiguration.SetMrWarningSuppression(false);
        Assert.False(UserConfiguration.EditorLoadFileOrDefault().suppressMrWarning);
        Assert.Equal("old", UserConfiguration.EditorLoadFileOrDefault().apiKey);
    }
}
