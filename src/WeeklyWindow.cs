/*
 * Defines the JSON shape of a weekly time window: a list of weekdays plus start and end times.
 * Weekdays are written as three-letter English abbreviations and read case-insensitively from
 * either abbreviations or full enum names. Times are written as HH:mm and read with or without
 * seconds, and "24:00" reads as midnight.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vallaria.LlmProxy.Contracts;

public sealed class WeekdayListJsonConverter : JsonConverter<IReadOnlyList<DayOfWeek>>
{
    /// <summary>
    /// Indexed by the numeric DayOfWeek value, from Sunday = 0 through Saturday = 6, so this order
    /// must match the enum.
    /// </summary>
    private static readonly string[] ShortNames = {
        "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"
    };

    /// <summary>Hands a JSON null to <see cref="Read"/>, which reads it as an empty list.</summary>
    public override bool HandleNull => true;

    public static string ToShortName(DayOfWeek day) => ShortNames[(int)day];

    public static DayOfWeek Parse(string value)
    {
        for (int i = 0; i < ShortNames.Length; i++)
        {
            if (string.Equals(ShortNames[i], value, StringComparison.OrdinalIgnoreCase))
                return (DayOfWeek)i;
        }

        // Falls back to full names such as "monday". The digit check rejects numeric strings like
        // "3", which TryParse would accept, and IsDefined rejects values outside the enum, such as
        // "-1".
        if (Enum.TryParse<DayOfWeek>(value, ignoreCase: true, out var dow) && Enum.IsDefined(dow) && !char.IsDigit(value[0]))
            return dow;

        throw new JsonException($"Unknown weekday '{value}'");
    }

    public override IReadOnlyList<DayOfWeek> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null)
            return Array.Empty<DayOfWeek>();

        if (reader.TokenType != JsonTokenType.StartArray)
            throw new JsonException("Expected array of weekdays");

        var list = new List<DayOfWeek>();
        // Stops at the closing bracket; every element must be a string, so numbers or nested
        // arrays throw.
        while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
        {
            if (reader.TokenType != JsonTokenType.String)
                throw new JsonException("Expected weekday string");

            list.Add(Parse(reader.GetString()!));
        }
        return list;
    }

    public override void Write(Utf8JsonWriter writer, IReadOnlyList<DayOfWeek> value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        foreach (var day in value)
            writer.WriteStringValue(ToShortName(day));
        writer.WriteEndArray();
    }
}

public sealed class HourMinuteJsonConverter : JsonConverter<TimeOnly>
{
    private static readonly string[] Formats = { "HH:mm", "H:mm", "HH:mm:ss" };

    public override TimeOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var s = reader.GetString();
        // Maps 24:00 to 00:00, matching the record's rule that an End of midnight means the end of
        // the day.
        if (s == "24:00")
            return TimeOnly.MinValue;

        if (s != null && TimeOnly.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t))
            return t;

        throw new JsonException($"Invalid time '{s}', expected HH:mm");
    }

    /// <summary>
    /// Seconds are dropped on write, so 08:30:15 comes back as 08:30.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, TimeOnly value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString("HH:mm", CultureInfo.InvariantCulture));
}

/// <summary>Weekly window; <c>End == new TimeOnly(0,0)</c> means 24:00.</summary>
public sealed record WeeklyWindow(
    [property: JsonConverter(typeof(WeekdayListJsonConverter))] IReadOnlyList<DayOfWeek> Days,
    [property: JsonConverter(typeof(HourMinuteJsonConverter))] TimeOnly Start,
    [property: JsonConverter(typeof(HourMinuteJsonConverter))] TimeOnly End);
