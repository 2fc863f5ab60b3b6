using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The server date: the Date header of the time server's answer, in UTC.
/// </summary>
public class NTP
{
    private const string TimeUrl = "http://time.configserver.example/";
    private const int Attempts = 3;
    private const int TimeoutSeconds = 10;

    private static readonly NTP instance = new NTP();

    private bool isRequesting;

    /// <summary>
    /// Raised when a date requested by RequestDate arrives.
    /// </summary>
    public static event Action<DateTime> DateChanged = delegate { };

    public static NTP Instance
    {
        get { return instance; }
    }

    public bool IsSuccess { get; private set; }

    public DateTime Date { get; private set; }

    /// <summary>
    /// Asks up to three times; onRetry is called before each new attempt.
    /// </summary>
    public IEnumerator CoRequestDate(Action onRetry)
    {
        IsSuccess = false;
        for (var attempt = 0; attempt < Attempts && !IsSuccess; attempt++)
        {
            if (attempt > 0 && onRetry != null)
            {
                onRetry();
            }
            using (var request = UnityWebRequest.Get(TimeUrl))
            {
                request.timeout = TimeoutSeconds;
                yield return request.SendWebRequest();
                DateTime date;
                var header = request.isNetworkError ? null : request.GetResponseHeader("Date");
                if (header != null && DateTime.TryParseExact(header, "r", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date))
                {
                    Date = date;
                    IsSuccess = true;
                }
                else
                {
                    Debug.LogWarning("NTP, no date: " + (request.error ?? "no Date header"));
                }
            }
        }
    }

    /// <summary>
    /// Asks again in the background; DateChanged tells the new date.
    /// </summary>
    public void RequestDate()
    {
        if (!isRequesting)
        {
            Game.Instance.StartCoroutine(CoRequestDateAndRaise());
        }
    }

    private IEnumerator CoRequestDateAndRaise()
    {
        isRequesting = true;
        var e = CoRequestDate(null);
        while (e.MoveNext())
        {
            yield return e.Current;
        }
        isRequesting = false;
        if (IsSuccess)
        {
            DateChanged(Date);
        }
    }
}
