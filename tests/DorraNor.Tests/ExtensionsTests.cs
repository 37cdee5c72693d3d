/*
 * Checks the app's text and value helpers. Dates and times are written and read back, zone times
 * are built for named time zones, and durations are checked across daylight-saving changes. The
 * email and number rules are run against sample inputs, and each offered drawing colour is
 * converted back to its value.
 */
using DorraNor.Extensions;
using DorraNor.Validations;
using RennoNia.Models.Extensions;
using RennoNia.Models.UI;

namespace DorraNor.Tests;

/// <summary>
/// Date and time text the app writes must read back; the server gets the same text.
/// </summary>
public class DateTextTests
{
    [Fact]
    public void DatesAndTimesReadBackAsWrittenEmptyTextIsNoDateAndOtherTextIsRejected()
    {
        // The day and month are chosen to differ, so a swapped day and month would show in the
        // expected text.
        var when = new DateTime(2024, 3, 5, 14, 30, 0);

        Assert.Equal("05/03/2024", when.ToDateString());
        Assert.Equal(when.Date, when.ToDateString().ToDateTime());
        Assert.Equal("05/03/2024 14:30", when.ToDateString(Constants.DefaultDateTimeFormat));
        Assert.Equal(when, when.ToDateString(Constants.DefaultDateTimeFormat).ToDateTime(Constants.DefaultDateTimeFormat));
        // A checklist time answer is written from a TimeSpan and read back as a time of day.
        Assert.Equal(when.TimeOfDay, when.TimeOfDay.ToTimeString(Constants.TimeSpanFormatHHmm).ToTimeSpan());

        // Empty text reads as no date, while ISO text throws, so only the app's dd/MM/yyyy form is
        // accepted.
        Assert.Null("".ToDateTime());
        Assert.Throws<FormatException>(() => "2024-03-05".ToDateTime());
    }
}

/// <summary>
/// Docket times are wall-clock times in the site's zone; daylight saving decides what is valid.
/// </summary>
public class ZoneTimeTests
{
    const string Sydney = "Australia/Sydney";

    [Fact]
    public void ZoneTimeCarriesInstantAndOffset()
    {
        var sydney = "01/07/2024 09:00".ToZoneTimeModel(Sydney);
        // 09:00 in Sydney in July is 23:00 UTC the day before, at offset +10. Unix milliseconds
        // times 10000 gives the tick count the model holds.
        Assert.Equal(new DateTimeOffset(2024, 6, 30, 23, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds() * 10000, sydney.Ticks);
        Assert.Equal(10, sydney.Offset);

        var adelaide = new DateTime(2024, 7, 1, 9, 0, 0).ToZoneTimeModel("Australia/Adelaide");
        // Adelaide's +9.5 has no whole-hour Offset, so only OffsetDecimal carries it.
        Assert.Null(adelaide.Offset);
        Assert.Equal(9.5m, adelaide.OffsetDecimal);
    }

    [Fact]
    public void SkippedAndRepeatedTimesAreInvalid()
    {
        Assert.True(new DateTime(2024, 7, 1, 2, 30, 0).ValidateTime(Sydney).IsValid);

        var skipped = new DateTime(2024, 10, 6, 2, 30, 0).ValidateTime(Sydney);
        Assert.False(skipped.IsValid);
        Assert.True(skipped.SkippedTime);

        var repeated = new DateTime(2024, 4, 7, 2, 30, 0).ValidateTime(Sydney);
        Assert.False(repeated.IsValid);
        Assert.True(repeated.Ambiguous);
    }

    [Fact]
    public void DurationCountsRealTimeLessBreak()
    {
        ZoneTimeModel At(int day, int hour) => new DateTime(2024, 10, day, hour, 0, 0).ToZoneTimeModel(Sydney);

        // Daylight saving starts at 02:00 on 6 October, so midnight to 06:00 is five hours.
        var duration = At(6, 0).ToDuration(At(6, 6), 30);
        Assert.True(duration.IsValid);
        // Clocks jump from 02:00 to 03:00, so 00:00 to 06:00 is five real hours. Less the
        // 30-minute break, that is 4 hours 30 minutes.
        Assert.Equal((4, 30), (duration.Hours, duration.Mins));

        // From midnight to 02:00 the next day is 26 hours, so the result is not wrapped into a
        // single day.
        Assert.Equal(26, At(1, 0).ToDuration(At(2, 2), 0).Hours);
        Assert.False(At(6, 6).ToDuration(At(6, 0), 0).IsValid);
        // A finish before the start is invalid, and so is a 61-minute break in a one-hour span.
        Assert.False(At(1, 0).ToDuration(At(1, 1), 61).IsValid);
    }
}

public class ValidationRuleTests
{
    [Fact]
    public void EmailRuleChecksFormatOnly()
    {
        var rule = new EmailValidationRule<string>();
        // Empty text passes, while a space inside the address fails.
        Assert.True(rule.Validate(""));
        Assert.True(rule.Validate("Site.Boss@Example.com.au"));
        Assert.False(rule.Validate("site boss@example.com"));
    }

    [Fact]
    public void NumberRuleReportsWhyANumberFails()
    {
        var rule = new NumberValidationRule<string> { AllowDecimal = false, ValidateRange = true, MinValue = 1, MaxValue = 10, RangeError = "1 to 10" };

        // "10" equals MaxValue and passes, so the range is inclusive.
        Assert.True(rule.Validate("10"));
        Assert.False(rule.Validate("11"));
        // Error holds the reason for the latest failed call, so each check follows its own
        // Validate call.
        Assert.Equal("1 to 10", rule.Error);
        Assert.False(rule.Validate("5.0"));
        Assert.Equal("Invalid number value. Decimal point not allowed.", rule.Error);
        Assert.False(rule.Validate("five"));
        Assert.Equal("Invalid number value.", rule.Error);
    }
}

public class DrawingColourTests
{
    [Fact]
    public void EveryOfferedColourDrawsInItsOwnColour()
    {
        // Each colour's Text must convert back to exactly its stored Value text.
        foreach (var colour in SkiaSharpExtensions.GetSkiaColors())
            Assert.Equal(colour.Value, SkiaSharpExtensions.ToSKColor(colour.Text).ToString());
    }
}
