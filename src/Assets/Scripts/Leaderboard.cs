/*
 * Keeps the player's leaderboard state on top of CommunityManager: a table from two-letter country
 * codes to country leaderboard ids, the selected country, and the last downloaded global, friends
 * and country lists with the user's own entries. Awake builds the table and sets the default
 * country. It then picks a country from a saved choice or an IP lookup. downloadScores and
 * uploadScore resolve the selected code to an id, falling back to the default id, and pass a
 * global and a country request to CommunityManager. Its callbacks store the lists and raise the
 * download events, while login results come back through loginDone to the two login actions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using OpenKit;

public class Leaderboard : ComponentSingleton<Leaderboard>
{
	/// <summary>
	/// Global leaderboard id, sent with every download and upload whatever country is selected.
	/// </summary>
	private const int leaderboard_global_id_ = 759; // should probably not need picking and setting
	/// <summary>
	/// Leaderboard id used when the selected code is missing from CountryDataMap; AddAllCountries
	/// registers it under default_country_location_code_.
	/// </summary>
	private const int default_country_ = 956; // ru

	private const string default_country_location_code_ = "RU";

	public CommunityManager com_mgr_;
	
	private List<OKScore> globalScores = new List<OKScore>(); // internal list with last global score download data
	private List<OKScore> friendsScores = new List<OKScore>(); // internal list with last friends score download data
	/// <summary>
	/// Last country download result, filled from the country loader's GlobalScores list.
	/// </summary>
	private List<OKScore> countryScores = new List<OKScore>();
	
	private string country_id_ = default_country_location_code_;
	
	public System.Action OnUserLoggedIn;
	public System.Action OnUserFailedLoggedIn;
	
	/// <summary>
	/// Country code from the last location lookup; updateLocation adopts it only when
	/// CountryDataMap contains it.
	/// </summary>
	private string location_ = string.Empty;
	
	/// <summary>
	/// When true, SetCountry and updateLocation leave country_id_ unchanged; Awake and the
	/// saved-choice path of GetGeographicalLocation still set it.
	/// </summary>
	private bool block_country_selection_ = false;
	
    /// <summary>
    /// Requires both OpenKit and Facebook login, the same state loginDone checks.
    /// </summary>
    public bool IsLoggedIn { get { return com_mgr_.OKState == CommunityManager.OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB; } }
	public List<OKScore> GlobalScores { get { return globalScores; } private set { globalScores = value; } }
	public List<OKScore> FriendScores { get { return friendsScores; } private set { friendsScores = value; } }
	public List<OKScore> CountryScores { get { return countryScores; } private set { countryScores = value; } }
	public OKScore UserScoreGlobal { get; private set; } // user score report by server from OKScoreUploader
    public OKScore UserScoreCountry { get; private set; } // user score report by server from OKScoreUploader
	
	public string SelectedCountryId { get { return country_id_; } set { country_id_ = value; } }
	public bool BlockCountrySelection { get { return block_country_selection_; } set { block_country_selection_ = value; } }
	/// <summary>
	/// Keyed by two-letter country code; null until Awake creates and fills it.
	/// </summary>
	public Dictionary<string , CountryData> CountryDataMap { get; set; }

	/// <summary>
	/// Order matters here. The map must be filled before GetGeographicalLocation, whose lookup ends
	/// in updateLocation reading CountryDataMap. The default assignment comes first so that a saved
	/// or located country can override it.
	/// </summary>
	public override void Awake()
	{
		if(Platform.Instance != null)
			com_mgr_ = Platform.Instance.com_mgr_;
		base.Awake();
		CountryDataMap = new Dictionary<string, CountryData>();
		AddAllCountries();
		country_id_ = default_country_location_code_;
		GetGeographicalLocation();
	}
	
	/// <summary>
	/// Registers each supported country; the default entry uses the same constants as the fallback
	/// lookups elsewhere in this class.
	/// </summary>
	private void AddAllCountries()
	{
		AddCountry("AD",894);
		AddCountry("AL",892);
		AddCountry("AM",896);
		AddCountry("AR",895);
		AddCountry("AT",761);
		AddCountry("AU",897);
		AddCountry("AZ",898);
		AddCountry("BA",902);
		AddCountry("BE",900);
		AddCountry("BG",905);
		AddCountry("BO",901);
		AddCountry("BR",903);
		AddCountry("BY",899);
		AddCountry("CA",906);
		AddCountry("CH",964);
		AddCountry("CL",908);
		AddCountry("CN",949);
		AddCountry("CY",911);
		AddCountry("CZ",912);
		AddCountry("DE",918);
		AddCountry("DK",913);
		AddCountry("DZ",893);
		AddCountry("EE",914);
		AddCountry("ES",962);
		AddCountry("FI",915);
		AddCountry("FR",916);
		AddCountry("GB",970);
		AddCountry("GE",917);
		AddCountry("GR",919);
		AddCountry("HK",920);
		AddCountry("HR",910);
		AddCountry("HU",921);
		AddCountry("IE",924);
		AddCountry("IL",925);
		AddCountry("IN",923);
		AddCountry("IS",922);
		AddCountry("IT",926);
		AddCountry("JM",927);
		AddCountry("JP",928);
		AddCountry("KG",930);
		AddCountry("KR",961);
		AddCountry("KY",907);
		AddCountry("KZ",929);
		AddCountry("LB",932);
		AddCountry("LI",933);
		AddCountry("LT",934);
		AddCountry("LU",935);
		AddCountry("LV",931);
		AddCountry("MA",942);
		AddCountry("MC",939);
		AddCountry("MD",938);
		AddCountry("ME",941);
		AddCountry("MN",940);
		AddCountry("MK",936);
		AddCountry("MX",937);
		AddCountry("NL",944);
		AddCountry("NO",946);
		AddCountry("NP",943);
		AddCountry("NZ",945);
		AddCountry("PE",950);
		AddCountry("PH",951);
		AddCountry("PK",947);
		AddCountry("PL",952);
		AddCountry("PR",954);
		AddCountry("PT",953);
		AddCountry("PY",948);
		AddCountry("RO",955);
		AddCountry("RS",958);
		AddCountry(default_country_location_code_,default_country_);
		AddCountry("SE",963);
		AddCountry("SI",960);
		AddCountry("SK",959);
		AddCountry("SM",957);
		AddCountry("TG",966);
		AddCountry("TH",965);
		AddCountry("TO",967);
		AddCountry("TR",968);
		AddCountry("UA",969);
		AddCountry("US",760);
		AddCountry("UZ",972);
		AddCountry("VG",904);
		AddCountry("VI",971);
		AddCountry("ZW",973);
	}
	
	/// <summary>
	/// Duplicate codes are logged and ignored, so the first id wins. The display name is fetched
	/// from Localization by country code, so Localization.instance must exist when Awake runs.
	/// </summary>
	private void AddCountry(string countryCode, int leaderboardId)
	{
	    if (!CountryDataMap.ContainsKey(countryCode))
	    {
	        var newCountryData = new CountryData{LeaderboardId = leaderboardId, CountryCode = countryCode};
			newCountryData.CountryName = Localization.instance.Get(countryCode);
			CountryDataMap.Add(countryCode, newCountryData);
	    }
	    else
	    {
	        Debug.LogError("Country with code '" + countryCode + "' already registered. Not registering again.");
	    }
	}

    /// <summary>
    /// Linear search over all registered countries, where the first matching id wins. An id with no
    /// match, for example the global id 759, returns the default country's data.
    /// </summary>
    public CountryData GetCountryDataFromLeaderboardId( int leaderboardId )
    {
        CountryData countryData = CountryDataMap.Values.ToList().Find(item => item.LeaderboardId == leaderboardId);
        if (countryData == null)
        {
            countryData = CountryDataMap[default_country_location_code_];
        }
        
        if ( countryData == null )
        {
            countryData = new CountryData();
            Debug.LogError("Failed to fetch both the correct country data, and the fallback data. This issue must be fixed.");
        }
        return countryData;
    }
	
	/// <summary>
	/// The result arrives in loginDone, which raises OnUserLoggedIn or OnUserFailedLoggedIn.
	/// </summary>
	public void login()
	{
		com_mgr_.LoginIntoOpenkit( new CommunityManager.LoginFinishCallback( loginDone ) );
	}
	
	/// <summary>
	/// Only codes present in CountryDataMap are accepted; any other code keeps the current
	/// selection and logs a warning. Nothing is written to PlayerPrefs here.
	/// </summary>
	public void SetCountry( string countryId )
	{
		if (block_country_selection_) return;

		if ( CountryDataMap.ContainsKey( countryId ) )
            country_id_ = countryId;
        else
            Debug.LogWarning("Failed to set countryId '" + countryId + "' because it's not a defined leaderboard country.");
	}

    /// <summary>
    /// Requests the global board and the selected country's board in one call; the results come
    /// back separately in downloadGlobalFinished and downloadCountryFinished.
    /// </summary>
    public void downloadScores()
    {
		StaticDbg.__LOG( "downloadScores" );

		int leaderboard_global_id_temp = leaderboard_global_id_; // global id is same in debug and live, but needs to be here in case of toggle between debug live
        int leaderboard_country_id = default_country_; // default in case of mistake
        // country_id_ can hold a code outside the map, such as a value restored from PlayerPrefs,
        // so the lookup is guarded.
        if ( CountryDataMap.ContainsKey( country_id_ ) )
            leaderboard_country_id = CountryDataMap[ country_id_ ].LeaderboardId;

        com_mgr_.DownloadScores( leaderboard_global_id_temp, leaderboard_country_id, new OKLeaderboardDataLoader.LoadFinishCallback(downloadGlobalFinished),  new OKLeaderboardDataLoader.LoadFinishCallback(downloadCountryFinished) );
	}
	
	/// <summary>
	/// One response carries the global list, the friends list and the user's own global entry. Each
	/// list is replaced only when present, so a missing list keeps the previous data while its
	/// event reports false.
	/// </summary>
	void downloadGlobalFinished( OKLeaderboardDataLoader sender )
	{
		StaticDbg.__LOG( "downloadFinished" );

		if ( sender.UserScore != null )
            UserScoreGlobal = sender.UserScore;
        else
            UserScoreGlobal = null;

        if ( sender.GlobalScores != null )
		{
            GlobalScores = sender.GlobalScores;
			OnDownloadedGlobalScores( true );
		}
		else
			OnDownloadedGlobalScores( false );
		
		if ( sender.FriendScores != null )
		{
            FriendScores = sender.FriendScores;
			OnDownloadedFriendsScores( true );
		}
		else
			OnDownloadedFriendsScores( false );
	}
	
    /// <summary>
    /// The country loader returns its entries through GlobalScores, which are stored here as
    /// CountryScores.
    /// </summary>
    void downloadCountryFinished(OKLeaderboardDataLoader sender)
	{
		StaticDbg.__LOG( "filling country lb entries" );
		if ( sender.UserScore != null )
            UserScoreCountry = sender.UserScore;
        else
            UserScoreCountry = null;

        if ( sender.GlobalScores != null )
		{
            CountryScores = sender.GlobalScores;
			OnDownloadedCountryScores( true );
		}
		else
			OnDownloadedCountryScores( false );
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Decides from com_mgr_.OKState rather than logged_in, so an OpenKit login without Facebook
	/// counts as a failure.
	/// </summary>
	void loginDone( bool logged_in )
	{
		StaticDbg.__LOG( "loginDone - status " + logged_in + "  okState == " + com_mgr_.OKState );
		if ( com_mgr_.OKState == CommunityManager.OpenKitState.PLAYER_LOGGED_IN_OPENKIT_AND_FB )
			OnUserLoggedIn();
		else
			OnUserFailedLoggedIn();
	}
	
	/// <summary>
	/// The score is scaled by 1000 and truncated, so 12.3456 becomes 12345 and shows as "12345
	/// pts". Both OKScores carry this value and the country leaderboard id as metadata. The country
	/// id falls back to default_country_ when SelectedCountryId is not in the map.
	/// </summary>
	public void uploadScore( float score )
	{
		int leaderboard_global_id_temp = leaderboard_global_id_; // global id is same in debug and live, but needs to be here in case of toggle between debug live
        int leaderboard_country_id = default_country_; // default in case of mistake
        if ( CountryDataMap.ContainsKey( SelectedCountryId ) )
            leaderboard_country_id = CountryDataMap[ SelectedCountryId ].LeaderboardId;

        int score_int = (int)(score * 1000.0f);
		OKScore okscore = new OKScore( score_int, leaderboard_global_id_temp);
        okscore.displayString = score_int.ToString() + " pts";
        okscore.metadata = leaderboard_country_id;
		
        OKScore okscore_country = new OKScore(score_int, leaderboard_country_id);
        okscore_country.displayString = score_int.ToString() + " pts";
        okscore_country.metadata = leaderboard_country_id;
		com_mgr_.UploadScore(okscore, okscore_country, new OKLeaderboardDataPusher.UploadFinishCallback(uploadGlobalFinished), new OKLeaderboardDataPusher.UploadFinishCallback(uploadCountryFinished));
	}
	
	/// <summary>
	/// Each of the two upload callbacks re-evaluates ranking achievements, so one uploadScore runs
	/// that evaluation twice. Negative ranks are not logged.
	/// </summary>
	void uploadGlobalFinished( OKLeaderboardDataPusher sender )
	{
		StaticDbg.__LOG( "uploadGlobalFinished" );
		if ( sender.UserRank >= 0 )
			StaticDbg.__LOG( "global rank = " + sender.UserRank );
        QuavitecMain.EvaluateRankingsAchivements();
	}
	
	void uploadCountryFinished( OKLeaderboardDataPusher sender )
	{
		StaticDbg.__LOG( "uploadCountryFinished" );
		if ( sender.UserRank >= 0 )
			StaticDbg.__LOG( "country rank = " + sender.UserRank );
        QuavitecMain.EvaluateRankingsAchivements();
	}

	/// <summary>
	/// Returns the fixed nick "Player1" in the editor or when OpenKit has no current user.
	/// </summary>
	public string GetUserNick()
	{
		if (Application.isEditor) return "Player1";
		
        OKUser user = OKManager.GetCurrentUser();
		if ( user != null )
			return user.UserNick;
		else 
			return "Player1";
	}

	/// <summary>
	/// When the entry's score has a user with a Facebook id, a coroutine loads that user's
	/// 160-pixel square profile picture into texture_. Otherwise texture_ is hidden and flag_ is
	/// shown in its place.
	/// </summary>
	public void LoadUserImageForRankingEntry( RankingEntry rankingEntry )
	{
		bool hasLoadedUserImage = false;
		if ( rankingEntry != null && rankingEntry.OK_Score != null && rankingEntry.OK_Score.user != null )
		{
			string uid = rankingEntry.OK_Score.user.FBUserID;
			if (!string.IsNullOrEmpty(uid))
			{
				hasLoadedUserImage = true;
				StartCoroutine( UIUtil.setExternalImageToUITexture( "http://graph.facebook.com/"+uid+"/picture?width=160&height=160", rankingEntry.texture_, false ) );
			}
		}
		// If an image cannot be loaded then we show the flags
		if( !hasLoadedUserImage )
		{
			NGUITools.SetActive( rankingEntry.texture_.gameObject, false );
			// assumes OK_leaderboard will always have valid id
			NGUITools.SetActive( rankingEntry.flag_.gameObject, true );
		}
	}
	
	/// <summary>
	/// A nation saved under the PlayerPrefs key "PickedNation" wins and skips the network; it is
	/// not checked against CountryDataMap or block_country_selection_. Otherwise, when the device
	/// has a connection, an IP lookup runs and may later change country_id_. With no connection the
	/// current selection stays.
	/// </summary>
	public void GetGeographicalLocation()
	{
        if (PlayerPrefs.HasKey("PickedNation"))
        {
            country_id_ = PlayerPrefs.GetString("PickedNation");
            return;
        }

        StaticDbg.__LOG( "GetGeographicalLocation - GPS enabled: " + Input.location.isEnabledByUser + " Connection " + Application.internetReachability );
        if (Application.internetReachability != NetworkReachability.NotReachable)
		{
            StartCoroutine(getCountryFromIPAddress());
		}
	}
	
	/// <summary>
	/// Runs two requests in sequence. The first reads the public IP from a text reply. The second
	/// asks a geolocation service for XML, whose Response/CountryCode text becomes location_. On a
	/// geolocation error it logs and stops, leaving the selection unchanged. A missing node keeps
	/// the old location_ but still calls updateLocation.
	/// </summary>
	private System.Collections.IEnumerator getCountryFromIPAddress()
	{
		string ip_adress = Network.player.ipAddress;
		
		WWW my_ip = new WWW("http://checkip.dyndns.org");
		if (my_ip!=null)
		{
			yield return my_ip;
			ip_adress = my_ip.text;
			// Keeps the text after the first colon and before the next '<', then trims it, so
			// "Label: value</body>" gives "value". With no colon, IndexOf returns -1 and the whole
			// text is kept.
			ip_adress = ip_adress.Substring(ip_adress.IndexOf(":")+1);
			ip_adress = ip_adress.IndexOf("<") < 0 ? ip_adress : ip_adress.Substring(0,ip_adress.IndexOf("<"));
			ip_adress = ip_adress.Trim();
		}
		
		WWW www = new WWW("http://freegeoip.net/xml/" + ip_adress);
		yield return www;
		
		if (www.error != null)
		{
			StaticDbg.__LOG( "getCountryFromIPAddress error = " + www.error );
			yield break;
		}
		
		System.Xml.XmlDocument ip_result = new System.Xml.XmlDocument();
		ip_result.XmlResolver = null;
		ip_result.LoadXml(www.text);
		
		System.Xml.XmlNode node = ip_result.SelectSingleNode("//Response/CountryCode/text()");
		
		if (node!=null) location_ = node.Value;
		
		StaticDbg.__LOG( "getCountryFromIPAddress = " + location_ );
		
		updateLocation();
	}
	
	private System.Collections.IEnumerator getCountryFromGPS()
	{
		StaticDbg.__LOG( "getCountryFromGPS start" );
		Input.location.Start();
		int maximumWait = 20;
		while( Input.location.status == LocationServiceStatus.Initializing && maximumWait > 0 )
		{
			yield return new WaitForSeconds( 1 );
			maximumWait--;
		}
		
		if ( maximumWait < 1 || Input.location.status == LocationServiceStatus.Failed )
		{
			Input.location.Stop();
			yield break;
		}
		
		float latitude = Input.location.lastData.latitude;
		float longitude = Input.location.lastData.longitude;
		Input.location.Stop();
		
		WWW www = new WWW("https://maps.googleapis.com/maps/api/geocode/xml?latlng="+latitude+","+longitude+"&sensor=true");
		yield return www;
		
		if ( www.error != null )
			yield break;
	
		System.Xml.XmlDocument geocode_result = new System.Xml.XmlDocument();
		geocode_result.XmlResolver = null;
		geocode_result.LoadXml( www.text );
		if ( geocode_result.GetElementsByTagName("status").Item(0).ChildNodes.Item(0).Value != "OK" ) yield break;
		
		bool country_found = false;
		System.Xml.XmlNodeList country_list = geocode_result.GetElementsByTagName("result").Item(0).ChildNodes;
		foreach (System.Xml.XmlNode eachAdressComponent in country_list)
		{	
			if (eachAdressComponent.Name == "address_component")
			{	
				System.Xml.XmlNodeList addressList = eachAdressComponent.ChildNodes;
				foreach (System.Xml.XmlNode eachAddressAttribute in addressList)
				{
					if (eachAddressAttribute.Name == "short_name")
						location_ = eachAddressAttribute.FirstChild.Value;
					
					if ((eachAddressAttribute.Name=="type") && eachAddressAttribute.FirstChild.Value=="country")
						country_found = true;
				}
				if (country_found) break;
			}
		}
		
		if (!country_found) location_ = string.Empty;
		
		StaticDbg.__LOG( "getCountryFromGPS = " + location_ );
		updateLocation();
	}
	
	/// <summary>
	/// Applies location_ unless selection is blocked. A code missing from CountryDataMap, including
	/// an empty one, resets the selection to the default country instead of keeping the previous
	/// choice.
	/// </summary>
	void updateLocation()
	{
		if ( block_country_selection_ )
			return;
		
		StaticDbg.__LOG("updateLocation");
		
		// work out if user's current location is a valid leaderboard if not default to russia
		if ( !CountryDataMap.ContainsKey( location_ ) )
		{
			country_id_ = default_country_location_code_;
		}
		else
		{
			country_id_ = location_;
		}
	}

	/// <summary>
	/// Each download event gets true when its list arrived and was stored, and false when the
	/// response lacked it.
	/// </summary>
	public delegate void downloadCompletedDelegate( bool success );
	public event downloadCompletedDelegate OnDownloadedGlobalScores; // payload - true - update was successfull, false - error
	public event downloadCompletedDelegate OnDownloadedFriendsScores;
	public event downloadCompletedDelegate OnDownloadedCountryScores;

}
