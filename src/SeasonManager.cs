/*
 * Holds Inspector-configured seasons, each with one or more start and end dates and resource names
 * for menu and end-screen art. IsAnySeasonActive checks local today's date against every duration
 * and, as a side effect, records the first matching season. GetActiveSeason and GetMenuAsset later
 * read that record, so they reflect the last successful check. GetUpcomingSeasons separately lists
 * seasons starting within the next 60 days, and GetLocalizedSeasonName turns a configured id into
 * display text.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeasonManager : MonoBehaviour
{
    public static SeasonManager Instance { get; private set; }

    [System.Serializable]
    public class Season
    {
        public string seasonId;
        public List<SeasonDuration> seasonDurations;
        public string mainMenuResource;
        public string endscreenResource;
    }

    [System.Serializable]
    public class SeasonDuration
    {
        public Date start;
        public Date end;
    }

    [System.Serializable]
    public class Date
    {
        /// <summary>
        /// Turned into System.DateTime by the methods below; values outside the calendar make that
        /// constructor throw.
        /// </summary>
        public int year;
        public int month;
        public int day;
    }


    public List<Season> seasons;

    /// <summary>
    /// Set only when IsAnySeasonActive finds a match; a later call that finds none leaves the old
    /// value in place.
    /// </summary>
    private Season activeSeason;

    void Awake()
    {
        Instance = this;
    }


    /// <summary>
    /// Both ends are inclusive and compared by day, since Today has no time part; a season from the
    /// 1st to the 3rd is active on all three days. Seasons are checked in list order and the first
    /// match wins.
    /// </summary>
    public bool IsAnySeasonActive()
    {
        System.DateTime now = System.DateTime.Today;

        for (int i = 0; i < seasons.Count; i++)
        {
            for (int n = 0; n < seasons[i].seasonDurations.Count; n++)
            {
                Date start = seasons[i].seasonDurations[n].start;
                Date end = seasons[i].seasonDurations[n].end;

                System.DateTime seasonStart = new System.DateTime(start.year, start.month, start.day);
                System.DateTime seasonEnd = new System.DateTime(end.year, end.month, end.day);

                if (now >= seasonStart && now <= seasonEnd)
                {
                    activeSeason = seasons[i];
                    return true;
                }
            }
            
        }

        return false;
    }

    public string GetLocalizedSeasonName(string seasonId)
    {
        for (int i = 0; i < seasons.Count; i++)
        {
            if (seasonId == seasons[i].seasonId)
            {
                // The text key is the id in upper case; an id not in seasons yields an empty
                // string without consulting Language.
                return Language.Get(seasonId.ToUpper());
            }
        }

        return string.Empty;

    }


    /// <summary>
    /// Returns a new Season per configured season with a start strictly after now and strictly
    /// before 60 days ahead; each copy holds only that duration, shared by reference with the
    /// original.
    /// </summary>
    public List<Season> GetUpcomingSeasons()
    {
        List<Season> upcomingSeasons = new List<Season>();

        System.DateTime now = System.DateTime.UtcNow;
        System.DateTime max = System.DateTime.UtcNow.AddDays(60);

        for (int i = 0; i < seasons.Count; i++)
        {
            for(int n = 0; n < seasons[i].seasonDurations.Count; n++)
            {
                Date start = seasons[i].seasonDurations[n].start;
                System.DateTime seasonStart = new System.DateTime(start.year, start.month, start.day);
                if (seasonStart > now && seasonStart < max)
                {
                    Season upcomingSeason = new Season();
                    upcomingSeason.endscreenResource = seasons[i].endscreenResource;
                    upcomingSeason.mainMenuResource = seasons[i].mainMenuResource;
                    upcomingSeason.seasonId = seasons[i].seasonId;
                    upcomingSeason.seasonDurations = new List<SeasonDuration>(1);
                    upcomingSeason.seasonDurations.Add(seasons[i].seasonDurations[n]);
                    upcomingSeasons.Add(upcomingSeason);
                    // Stops at the first qualifying duration, so a season appears at most once
                    // even if several starts fall in the window.
                    break;
                }
            }            
        }

        return upcomingSeasons;
    }

    public enum ResourcePlacement
    {
        endscreen,
        mainmenu
    };
    /// <summary>
    /// Returns null until IsAnySeasonActive has found a season; otherwise instantiates the prefab
    /// loaded from Resources under Seasons with the chosen resource name.
    /// </summary>
    public GameObject GetMenuAsset(ResourcePlacement placement)
    {
        if (activeSeason != null)
        {
            string path = string.Empty;

            if (placement == ResourcePlacement.mainmenu)
            {
                path = "Seasons/" + activeSeason.mainMenuResource;
            }
            else if (placement == ResourcePlacement.endscreen)
            {
                path = "Seasons/" + activeSeason.endscreenResource;
            }

            return Instantiate(Resources.Load(path, typeof(GameObject))) as GameObject;            
        }

        return null;
    }

    public Season GetActiveSeason()
    {
        return activeSeason;
    }
}
