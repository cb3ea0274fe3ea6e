/*
 * Fills one leaderboard row from an OpenKit score: rank, truncated nickname, scaled score and a
 * country flag. Init either fills the labels or, for a null score, hides the row. Writing the rank
 * reactivates a hidden row. The flag and texture toggles show their objects only while a score is
 * set.
 */
using UnityEngine;
using OpenKit;

public class RankingEntry : MonoBehaviour {

    public UILabel label1_;
    public UILabel label2_;
    public UILabel label3_;
    public UITexture texture_;
    public UISprite flag_;
    
    public Color std_color_;
    public Color highlight_color_;

    private OKScore ok_score_;

    public OKScore OK_Score
    {
        get { return ok_score_; }
        set { ok_score_ = value;}
    }

    public void Init(OKScore ok_score, int max_length)
    {
        ok_score_ = ok_score;

        // set flag texture
        FetchFlagImage(ok_score_);

        if (ok_score_ != null)
        {
            // A score without a user still gets a row, labeled with this placeholder name.
            string username = "Not Set";
            if (ok_score_.user != null)
                username = ok_score_.user.UserNick;

            setRank(ok_score_.scoreRank);
            setUsername(username, max_length);
            // The value is divided by 1000 and later truncated to int by setScoreValue, so 12345
            // is shown as 12.
            setScoreValue(ok_score_.scoreValue / 1000L);
        }
        else
        {
            Reset();
        }
    }

    public void Reset()
    {
        NGUITools.SetActive(gameObject, false);

        label1_.text = string.Empty;
        label2_.text = string.Empty;
        label3_.text = string.Empty;
    }
    
    public void setRank(int rank)
    {
        // Reset hides the row, so setting a rank is what makes it visible again.
        if (!gameObject.activeSelf)
            NGUITools.SetActive(gameObject, true);

        label1_.text = UIUtil.ConvertRankToString(rank);
    }

    public void setUsername(string name, int max_length)
    {
        label2_.text = UIUtil.TruncateString(name, max_length);
    }
    
    public void setScoreValue(float score)
    {
        label3_.text = UIUtil.GetFormattedNumber((int)score);
    }
    
    public void setHighlighted(bool flag)
    {
        label1_.color = (flag) ? highlight_color_ : std_color_;
        label2_.color = (flag) ? highlight_color_ : std_color_;
        label3_.color = (flag) ? highlight_color_ : std_color_;
    }
    
    public void setFlagImage(int countryId)
    {
        StaticDbg.__LOG("countryId == " + countryId);
	    string flagpath = ComponentSingleton<Leaderboard>.Instance.GetCountryDataFromLeaderboardId(countryId).FlagSprite;
        SetFlagSprite(flagpath);
	}

	private void FetchFlagImage(OKScore okScore)
	{
		if(okScore != null)
		{
            // The score's metadata holds the country id used to look up the flag sprite; a null
            // score leaves the current sprite unchanged.
            int countryId = okScore.metadata;
		    string flagpath = ComponentSingleton<Leaderboard>.Instance.GetCountryDataFromLeaderboardId(countryId).FlagSprite;
            SetFlagSprite(flagpath);
		}
	}

    private void SetFlagSprite(string spriteName)
    {
		if(flag_ != null)
		{
			flag_.spriteName = spriteName;
		}
		else
		{
			Debug.LogError("flag_ == null");
		}
    }

    public void SetFlagEnabled(bool flag)
    {
        if (flag_ != null)
        {
            flag_.gameObject.SetActive(flag && OK_Score != null);
        }
        else
        {
            Debug.LogError("flag_ == null");
        }
    }

    public void SetTextureEnabled(bool enabled)
    {
        if (texture_ != null)
        {
            texture_.gameObject.SetActive(enabled && OK_Score != null);
        }
        else
        {
            Debug.LogError("texture_ == null");
            // With no texture to show, the row falls back to showing the flag, which still
            // requires a score.
            SetFlagEnabled(true);
        }
    }
}
