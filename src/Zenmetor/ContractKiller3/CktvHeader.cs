using System;
using System.Globalization;

using Zenmetor.ContractKiller3.Game.Server;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  /// <summary>
  /// Header visual controller. Header contains:
  /// date, time, total trohies count.
  /// </summary>
  public class CktvHeader : MonoBehaviour
  {
    public GameObject header;
    public LabelLocalization date;
    public LabelLocalization month;
    public LabelLocalization gmtTime;
    public LabelLocalization localTime;
    public LabelLocalization trophiesCount;
    public LabelLocalization trophiesTotalCount;

    /// <summary>
    /// Shows or hides object in scene graph
    /// </summary>
    public void ShowOrHide(bool show)
    {
      header.gameObject.SetActive(show);
    }

    /// <summary>
    /// Init datetime labels
    /// </summary>
    public void SetDateTime(DateTime startTime, DateTime endTime)
    {
      date.nonLocalizedText = startTime.ToString("dd", CultureInfo.InvariantCulture);
      month.nonLocalizedText = startTime.ToString("MMM", CultureInfo.InvariantCulture);
      // The labelled GMT times show the DateTime values as they are; they are only GMT if the
      // caller passes UTC values.
      gmtTime.nonLocalizedText = FmtTime(startTime, endTime, "GMT");
      localTime.nonLocalizedText = FmtTime(startTime.ToLocalTime(), endTime.ToLocalTime(), "Local");
    }

    public static string FmtTime(DateTime start, DateTime end, string suffix)
    {
      // Uses the current culture, unlike the date labels, which use the invariant culture.
      string startTime = start.ToString("HH:mm");
      string endTime = end.ToString("HH:mm");
      return string.Format("{0} - {1} {2}", startTime, endTime, suffix);
    }

    /// <summary>
    /// Init total trohpies label. Fixed
    /// </summary>
    public void SetTotalTrophiesCount(CktvReplayData replayData)
    {
      // Padded to three digits: 7 shows as "/ 007". Counts over 999 show all their digits.
      trophiesTotalCount.nonLocalizedText = "/ "
        +replayData.totalTrophies.ToString("000");
    }

    /// <summary>
    /// For animation, sets current trophies count
    /// </summary>
    public void SetCurrentTrophiesCount(int count)
    {
      trophiesCount.nonLocalizedText = count.ToString("000");
    }
  }
}
