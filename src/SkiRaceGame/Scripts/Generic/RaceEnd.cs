/*
 * Handles the end of a race. On enable it plays crowd sounds matched to the current momentum sound
 * level and records that the tutorial is done. It then scores and uploads the run and poses the
 * character and camera for the end scene. After time_in_state_ seconds it asks the scene for the
 * replay state, and on disable it undoes the end-scene posing.
 */
using UnityEngine;

public class RaceEnd : CustomMonoBehaviour
{
    float current_time_;
    public SkiAnimationDesc anim_;
    public float time_in_state_ = 5.0f;

    void OnEnable()
    {
        switch( ComponentSingleton<JukeboxPlayer>.Instance.current_sound_level_ )
        {
            case MomentumSoundLevel.HOT:
            ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "crowd_wondering_small", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE );
            ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "crowd_clapping_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE );
            break;

            case MomentumSoundLevel.COOL:
            ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "crowd_wondering_big", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE );
            ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "crowd_cheering_med", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE );
            break;

            case MomentumSoundLevel.YOURS:
            ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "crowd_cheering_big", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE );
            ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "crowd_clapping_big", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE );
            ComponentSingleton<SoundTools>.Instance.playSoundOneShot( "crowd_massive_oneshot", 128, 1.0f, false, 0.98f, 1.02f, SoundTools.OneShotOutput.CROWD_POSITIVE ); 
            break;
        }

        // Outside the editor, SkiIntroState offers the tutorial only while this key is missing, so
        // finishing any race turns it off for later runs.
        PlayerPrefs.SetInt( "tutorial_complete", 1 );
        PlayerPrefs.Save();
        //register score!
        current_time_ = 0;
        // Variation must be computed before the score, because getOverallLBScore averages the
        // variation_ values that this step writes into each entry.
        ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.processVariation();
        float player_score = ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.getOverallLBScore();
        // The uploaded value and the time of upload are kept on the race progress as well as sent
        // to the leaderboard.
        ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.uploaded_score_ = player_score;
        ComponentSingleton<SkiRaceGameScene>.Instance.race_pregress_.upload_time_stamp_ = Time.time;
        ComponentSingleton<Leaderboard>.Instance.uploadScore( player_score );
        StaticDbg.__LOG( "player had a score of " + player_score );

        if( anim_ != null )
        {
            anim_.setParamValue( ComponentSingleton<SkiRaceGameScene>.Instance.ski_controller_.animation_controller_, 1.0f );
        }
        ComponentSingleton<EndSceneSetup>.Instance.setEndScene();
        if( Camera.main != null )
        {
            Camera.main.fieldOfView = 35f;
        }
    }

    void OnDisable()
    {
        if( ComponentSingleton<EndSceneSetup>.Instance != null )
        {
            ComponentSingleton<EndSceneSetup>.Instance.resetEndScene();
        }
    }

    void Update()
    {
        // Time.deltaTime is scaled, so the countdown stops while time scale is zero. Once the
        // count passes time_in_state_, the replay request is repeated on every frame that this
        // component stays enabled.
        current_time_ += Time.deltaTime;
        if( current_time_ > time_in_state_ )
        {
            ComponentSingleton<SkiRaceGameScene>.Instance.moveToReplayState();
        }
    }
}
