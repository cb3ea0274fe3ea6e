/*
 * Records every scored trick of a race, grouped into six features, and turns those records into
 * leaderboard scores and colour-coded grade text. Gameplay calls addEvent once per trick with a
 * 1-based feature id, which also makes that feature current so getLastEntry can patch the newest
 * entry afterwards. Each entry derives execution from its evaluation plus any grab result;
 * difficulty and variation count only when execution is positive. processVariation must run over
 * all entries before scores are read, because it writes each entry's variation.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RaceProgressEntry
{
    public int section_id_;
    public int feature_id_;
    public SkiTrickDesc trick_desc_;
    public float evaluation_factor_ = 0.0f;
    public float mod_time_ = 0.0f;
    public bool grab_atempted_ = false;
    public bool hit_grab_ = false;
    public float grab_error_ = 0.0f;
    public SimpleSpline replay_spline_;
    public FeatureDesc feature_desc_;
    public float variation_ = 0f;
    public float logged_dificulty_ = 0f;
    public bool switched_ = false;

    public SectionedMomentumLevel executed_momentum_;

    public RaceProgressEntry(int feature_id, SkiTrickDesc trick_desc, float evaluation_factor, float mod_time, SimpleSpline spline, FeatureDesc feature_asset, int section_id)
    {
        replay_spline_ = spline;
        feature_id_ = feature_id;
        trick_desc_ = trick_desc;
        evaluation_factor_ = evaluation_factor;
        mod_time_ = mod_time;
        feature_desc_ = feature_asset;
        section_id_ = section_id;

        if( trick_desc_ )
        {
            logged_dificulty_ = trick_desc_.dificulty_rating_;
        }
    }

    public float getGrabDificulty()
    {
        return grab_atempted_ ? trick_desc_.grab_dificulty_ : 0;
    }

    /// <summary>
    /// A failed trick, with execution zero or below, earns no difficulty. getVariation applies the
    /// same rule.
    /// </summary>
    public float getDificulty()
    {
        return getExecution() <= 0.0f ? 0f : logged_dificulty_;
    }

    /// <summary>
    /// The grab result added to execution is +1 for a hit, minus grab_error_ for a miss, and 0 when
    /// no grab was tried.
    /// </summary>
    public float getGrabExecution()
    {
        float grab_execution = 0;

        if( grab_atempted_ )
        {
            if( hit_grab_ )
            {
                grab_execution = 1.0f;
            }
            else
            {
                grab_execution = -grab_error_;
            }
        }

        return grab_execution;
    }

    /// <summary>
    /// Example: evaluation_factor_ 0.6 with a missed grab of error 0.3 gives 0.3. The same entry
    /// with a hit gives 1.6.
    /// </summary>
    public float getExecution()
    {
        return evaluation_factor_ + getGrabExecution();
    }

    public float getVariation()
    {
        return getExecution() <= 0.0f ? 0f : variation_;
    }

    public float getScore()
    {
        return EvaluateForScore( trick_desc_ ? trick_desc_.points_ : 0, getDificulty(), getExecution(), getVariation() );
    }

    /// <summary>
    /// With separated scoring the three weighted terms are added; otherwise they are multiplied, so
    /// any zero term zeroes the score. Example with all weights 1 and difficulty 0.5, execution
    /// 0.8, variation 1: the sum is 2.3 and the product is 0.4. The result depends only on
    /// difficulty, execution, variation and the scene's weights.
    /// </summary>
    public static float EvaluateForScore( float trick_points, float dificulty, float execution, float variation )
    {
        float variation_score = ComponentSingleton<SkiRaceGameScene>.Instance.variation_weight_ * variation;
        float execution_score = ComponentSingleton<SkiRaceGameScene>.Instance.execution_weight_ * execution;

        if( ComponentSingleton<SkiRaceGameScene>.Instance.use_seperated_scoring_ )
        {
            float dificulty_score = ComponentSingleton<SkiRaceGameScene>.Instance.dificulty_weight_ * dificulty;
            return dificulty_score + execution_score + variation_score;
        }
        else
        {
            float dificulty_score = ComponentSingleton<SkiRaceGameScene>.Instance.dificulty_weight_ * dificulty;
            return dificulty_score * variation_score * execution_score;
        }

    }
}

[System.Serializable]
public class RaceFeature
{
    public ReplacementSampleSkiRecorder replay_data_;
    public BetterList<RaceProgressEntry> progress_entries_ = new BetterList<RaceProgressEntry>();

    public int NumEntries { get { return progress_entries_.size; } }
}

[System.Serializable]
public class RaceProgress
{
    /// <summary>
    /// There are six slots, indexed by feature id minus one. getFeature creates each slot the first
    /// time it is asked for.
    /// </summary>
    public RaceFeature[] features_ = new RaceFeature[6];
    private int current_feature_index_ = 0;
    public List<RaceProgressEntry> entry_list_;

    /// <summary>
    /// Counts only the feature that addEvent last wrote to.
    /// </summary>
    public int NumEntries { get { return getFeature( current_feature_index_ ).NumEntries;} }

    public float uploaded_score_ = 0f;
    public  float upload_time_stamp_ = 0f;

    public RaceProgress()
    {
        
    }

    public void addEvent( int feature_id, SkiTrickDesc trick, float evaluation, SimpleSpline spline, FeatureDesc feature_asset, int section_id )
    {
        // Feature ids are 1-based, so id 1 lands in slot 0. This also makes the feature current
        // for getLastEntry and NumEntries.
        current_feature_index_ = feature_id - 1;

        // Mod time starts at zero. Callers set it afterwards through getLastEntry.
        RaceProgressEntry new_entry = new RaceProgressEntry( feature_id, trick, evaluation, 0, spline, feature_asset, section_id );

        getFeature( current_feature_index_ ).progress_entries_.Add( new_entry );
    }

    public RaceProgressEntry[] getAllEntriesForFeatureID( int feature_id )
    {
        RaceFeature feature = getFeature( feature_id - 1 );
        return feature != null ? feature.progress_entries_.ToArray() : null;
    }

    public RaceProgressEntry getLastEntry()
    {
        // Returns null while the current feature has no entries.
        if( getFeature( current_feature_index_ ).NumEntries <= 0)
        {
            return null;
        }

        return getFeature( current_feature_index_ ).progress_entries_[ getFeature( current_feature_index_ ).NumEntries - 1 ];
    }

    public RaceFeature getFeature( int feature_index )
    {
        // An index past the six slots yields null, which the callers here turn into an empty
        // result. An empty slot gets a fresh RaceFeature, so an index inside the array always
        // returns an object.
        if( feature_index >= features_.Length )
        {
            return null;
        }

        if( features_[ feature_index ] == null )
        {
            features_[ feature_index ] = new RaceFeature();
        }

        return features_[ feature_index ];
    }

    public void setFeatureRecording( int feature_id, ReplacementSampleSkiRecorder replay_data )
    {
        getFeature( feature_id - 1 ).replay_data_ = replay_data;
    }

    public string getTextForFeature( int feature_id )
    {
        RaceProgressEntry[] entries = getAllEntriesForFeatureID( feature_id );

        if( entries == null || entries.Length <= 0 )
        {
            return " ";
        }

        string res = string.Empty;
        for( int i = 0; i < entries.Length; ++i )
        {
            // Appends one difficulty/execution/variation text per entry; each piece already ends
            // in two spaces from getColorCodedText.
            res += getColorCodedText( entries[ i ].getDificulty(), entries[ i ].getExecution(), entries[ i ].getVariation() );
        }

        return res;
    }

    public string getTextForRaceProgressEntry( RaceProgressEntry entry )
    {
        string trick_name = getTrickName( entry.trick_desc_ );
        // The value shown is trick points times the raw evaluation factor, without the grab
        // result. An entry without a trick shows 0.
        string evaluation_text = getEvaluationText( trick_name == string.Empty ? 0 : entry.trick_desc_.points_ * entry.evaluation_factor_ );

        return evaluation_text + " " + trick_name;
    }

    string getTrickName( SkiTrickDesc desc )
    {
        if( desc == null )
        {
            return string.Empty;
        }

        return "'" + desc.name + "'";
    }

    string getEvaluationText( float eval )
    {
        string color_code = string.Empty;
        if( eval == 0 )
        {
            color_code = "[FF0000]";
        }

        // The colour tag is chosen by bands: below 0.2, below 0.4, below 0.6, below 0.9, and 0.9
        // or above. For example, 0.75 falls in the fourth band.
        if( eval < 0.2f )
        {
            color_code = "[FF0000]";
        }
        else if( eval < 0.4f )
        {
            color_code = "[CCDD00]";
        }
        else if( eval < 0.6f )
        {
            color_code = "[FFFF00]";
        }
        else if( eval < 0.9f )
        {
            color_code = "[00FF00]";
        }
        else
        {
            color_code = "[FFFFFF]";
        }

        // The number is the value clamped to 0..1, times ten and truncated: 0.75 prints 7 and 1.3
        // prints 10. The closing tag ends the colour.
        return color_code + ((int)( Mathf.Clamp01( eval ) * 10.0f )).ToString() + "[-]pts";
    }

    float getEntryIntoFeature( int i )
    {
        RaceProgressEntry[] _all_entries = getAllEntriesForFeatureID( i );

        if( _all_entries == null || _all_entries.Length <= 0 )
        {
            return 0;
        }

        return _all_entries[ 0 ].evaluation_factor_;
    }

    float getExitFromFeature( int i )
    {
        RaceProgressEntry[] _all_entries = getAllEntriesForFeatureID( i );

        if( _all_entries == null || _all_entries.Length <= 0 )
        {
            return 0;
        }

        return _all_entries[ _all_entries.Length - 1 ].evaluation_factor_;
    }

    public string getTotalGradeText()
    {
        return getFeatureGradeText( 1, 2, 3, 4, 5, 6 );
    }

    public string getFeatureGradeText( params int[] feature_ids )
    {
        float dificulty;
        float execution;
        float variation;
        getFeatureGradeValues( out dificulty, out execution, out variation, feature_ids );

        return getColorCodedText( dificulty, execution, variation );
    }

    /// <summary>
    /// Averages each value over every entry of the given features taken together, so a feature with
    /// more entries weighs more. All three stay 0 when there are no entries.
    /// </summary>
    public void getFeatureGradeValues( out float dificulty, out float execution, out float variation, params int[] feature_ids )
    {
        List<RaceProgressEntry> _list = getListOfEntriesForFeatureID( feature_ids );

        dificulty = 0;
        execution = 0;
        variation = 0;

        if( _list.Count <= 0 )
        {
            return;
        }

        for( int i = 0; i < _list.Count; ++i )
        {
            dificulty += _list[ i ].getDificulty();
            execution += _list[ i ].getExecution();
            variation += _list[ i ].getVariation();
        }

        dificulty = dificulty / _list.Count;
        execution = execution / _list.Count;
        variation = variation / _list.Count;
    }

    public List<RaceProgressEntry> getListOfEntriesForFeatureID( params int[] feature_ids )
    {
        List<RaceProgressEntry> _list = new List<RaceProgressEntry>();
        for( int i = 0; i < feature_ids.Length; ++i )
        {
            // An out-of-range id gives null. It is replaced by an empty array because
            // List.AddRange throws on null.
            _list.AddRange( getAllEntriesForFeatureID( feature_ids[ i ] ) ?? new RaceProgressEntry[ 0 ] );
        }

        return _list;
    }

    public float getOverallLBScore()
    {
        float dificulty, execution, variation;

        getFeatureGradeValues( out dificulty, out execution, out variation, 1, 2, 3, 4, 5, 6 );
        // Uses the averages over all six features, so the uploaded score is computed as if for a
        // single averaged entry.
        return RaceProgressEntry.EvaluateForScore( 1000, dificulty, execution, variation );
    }

    public void processVariation()
    {
        Dictionary<SkiTrickDesc, int> fall_dictionary = new Dictionary<SkiTrickDesc, int>();
        Dictionary<SkiTrickDesc, int> successful_dictionary = new Dictionary<SkiTrickDesc, int>();

        entry_list_ = getListOfEntriesForFeatureID( 1, 2, 3, 4, 5, 6 );
        foreach(RaceProgressEntry entry in entry_list_)
        {
            if( !entry.trick_desc_ )
            {
                continue;
            }
            
            // A trick counts as successful when a grab was attempted or it has positive mod time.
            // Every other entry with a trick counts as a fall, and entries without a trick are
            // skipped.
            if( entry.grab_atempted_ || entry.mod_time_ > 0.0f )
            {
                if( !successful_dictionary.ContainsKey( entry.trick_desc_ ) )
                {
                    successful_dictionary.Add( entry.trick_desc_, 1 );
                }
                else
                {
                    successful_dictionary[ entry.trick_desc_ ] ++;
                }

                continue;
            }

            if( !fall_dictionary.ContainsKey( entry.trick_desc_ ) )
            {
                fall_dictionary.Add( entry.trick_desc_, 1 );
            }
            else
            {
                fall_dictionary[ entry.trick_desc_ ] ++;
            }
        }

        foreach( RaceProgressEntry entry in entry_list_ )
        {
            if( entry.trick_desc_ )
            {
                int fail_count = fall_dictionary.ContainsKey( entry.trick_desc_ ) ? fall_dictionary[ entry.trick_desc_ ] : 0;
                int success_count = successful_dictionary.ContainsKey( entry.trick_desc_ ) ? successful_dictionary[ entry.trick_desc_ ] : 0;

                // Variation falls as the same trick repeats. Take the larger of its fall and
                // success counts, subtract one, divide by variation_count_, clamp to 0..1 and
                // subtract the result from 1. Example with variation_count_ 4: a trick used once
                // gets 1, three successes give 0.5, and five or more give 0.
                entry.variation_ = 1f - Mathf.Clamp01( (Mathf.Max( fail_count, success_count ) - 1) / (float)ComponentSingleton<SkiRaceGameScene>.Instance.variation_count_ );
            }
        }
    }

    public string getColorCodedText( float dificulty, float execution, float variation )
    {
        // Joins the three evaluation texts with slashes and ends with two spaces.
        string evaluation_text = getEvaluationText( dificulty );
        evaluation_text += "/" + getEvaluationText( execution );
        evaluation_text += "/" + getEvaluationText( variation );
        evaluation_text += "  ";
        return evaluation_text;
    }
}
