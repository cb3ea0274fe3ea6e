/*
 * Holds a country's leaderboard id, code and display name; FlagSprite returns the country code
 * itself, so changing CountryCode also changes FlagSprite.
 */
using UnityEngine;

public class CountryData
{
    /// <summary>
    /// Stays 0 until LeaderboardId is set.
    /// </summary>
    int         leaderboard_id_;
    string      country_code_ = "RU";
    string      country_name_ = "Russia";


    //---------------------------------------------------------------------
    public int LeaderboardId
    {
        get { return leaderboard_id_; }
        set { leaderboard_id_ = value; }
    }


    //---------------------------------------------------------------------
    public string CountryCode
    {
        get { return country_code_; }
        set { country_code_ = value; }
    }


    //---------------------------------------------------------------------
    public string CountryName
    {
        get { return country_name_; }
        set { country_name_ = value; }
    }


    //---------------------------------------------------------------------
    public string FlagSprite
    {
        get { return country_code_; }
    }
}
