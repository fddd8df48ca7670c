using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The time-travel instant, in UTC, and the steps the time-travel and flight-history code take
/// through it. The home date text is written by the callers, which add the home UTC offset.
/// </summary>
public class DatePickerControl : MonoBehaviour
{
    // Starts at the current UTC time, even if the picker panel has never been opened.
    public DateTime DateGlobal = DateTime.UtcNow;
    public DateTime current;
    public TMP_Text homeDateText;

    public void secondMax()
    {
        DateGlobal = DateGlobal.AddSeconds(1);
    }

    public void secondMin()
    {
        DateGlobal = DateGlobal.AddSeconds(-1);
    }

    public void diaMin()
    {
        DateGlobal = DateGlobal.AddDays(-1);
    }

    /// <summary>
    /// Back to today: the current UTC time.
    /// </summary>
    public void fechaHoy()
    {
        DateGlobal = DateTime.UtcNow;
    }
}
