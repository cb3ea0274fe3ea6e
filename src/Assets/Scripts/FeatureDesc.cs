/*
 * Holds per-feature tuning data edited as an asset. It answers which choice transforms are
 * enabled, which momentum band a factor falls in, and which trick list a section uses.
 * setTrickPerams writes a difficulty and a speed window into each trick of the list it is given.
 */
using UnityEngine;

public class FeatureDesc : ScriptableObject {

	public int feature_id_ = 0;
	
	public SkiTrickList[] path_trick_lists_;
	public SkiTrickList[] rail_trick_lists_;	

	public bool[] choice_enabled_transforms_;

	public bool use_sectioned_momentum_ = false;
	public SkiTrickList[] med_path_trick_lists_;
	public SkiTrickList[] med_rail_trick_lists_;	
	public SkiTrickList[] high_path_trick_lists_;
	public SkiTrickList[] high_rail_trick_lists_;

	public AnimationCurve slowmo_curve_ = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve slowmo_curve_m = AnimationCurve.Linear (0.0f, 1.0f, 1.0f, 1.0f);
	public AnimationCurve slowmo_curve_e = AnimationCurve.Linear (0.0f, 1.0f, 1.0f, 1.0f);




	public float low_max_momentum_ = 0.55f;
	public float mid_max_momentum_ = 0.77f;

	public float momentum_dificulty_weight_ = 1.0f;
	public float path_dificulty_weight_ = 1.0f;

	public float max_trick_range_ = 0.5f;
	public float min_trick_range_ = 0.1f;

	public bool IsEnabled(int in_id_, int out_id) {
		// Features with id 2 or more read one slot later, so in_id_ 2 with out_id 0 reads slot 1;
		// getIdForChoiceIndex computes the same index.
		int feature_choice_ind_offset = (in_id_ >= 2) ? 1 : 0;
		return choice_enabled_transforms_[ArrayUtil.clampLength( feature_choice_ind_offset + out_id, choice_enabled_transforms_.Length )];
	}

	public bool IsChoiceEnabled(int index) {
		// Returns false for a null array or an out-of-range index instead of throwing.
		if (index < 0 || choice_enabled_transforms_ == null || index >= choice_enabled_transforms_.Length)
			return false;
		return choice_enabled_transforms_ [index];
	}

	public int getIdForChoiceIndex(int feature_id, int choice_id) {
		int feature_choice_ind_offset = (feature_id >= 2) ? 1 : 0;
		return feature_choice_ind_offset + choice_id;
	}

	public SectionedMomentumLevel getLevelFromFactor(float factor) {
			SectionedMomentumLevel out_level = SectionedMomentumLevel.LOW;
			// Both bounds are strict: with the defaults 0.55 stays LOW, 0.6 is MED and 0.8 is
			// HIGH.
			if( factor > mid_max_momentum_ ) out_level = SectionedMomentumLevel.HIGH;
			else if ( factor > low_max_momentum_ ) out_level = SectionedMomentumLevel.MED;

			return out_level;
	}

	public SkiTrickList getTrickList(int section_index, SectionedMomentumLevel momentum_level_, bool on_rail){

		// For ids 4 and up sections count from the end, using the path list length for every
		// array; with three path lists section 0 becomes 2.
		if (feature_id_ >= 4)
			section_index = path_trick_lists_.Length - 1 - section_index;
		
		if( use_sectioned_momentum_ == false || momentum_level_ == SectionedMomentumLevel.LOW ) {

			return on_rail ? 
				rail_trick_lists_[ArrayUtil.clampLength(section_index, rail_trick_lists_.Length)] :
				path_trick_lists_[ArrayUtil.clampLength(section_index, path_trick_lists_.Length )];
		}
		else if (  momentum_level_ == SectionedMomentumLevel.MED) {
			return on_rail ? 
				med_rail_trick_lists_[ArrayUtil.clampLength( section_index, med_rail_trick_lists_.Length)] :
				med_path_trick_lists_[ArrayUtil.clampLength( section_index, med_path_trick_lists_.Length)];
		} else {
			return on_rail ? 
				high_rail_trick_lists_[ArrayUtil.clampLength( section_index, high_rail_trick_lists_.Length)] :
				high_path_trick_lists_[ArrayUtil.clampLength( section_index, high_path_trick_lists_.Length)];
		}
	}


	public void setTrickPerams(SkiTrickList tricks, SectionedMomentumLevel momentum_level, int path_dificulty) {
		float m_d_factor = (float)momentum_level + 1;

		float f_id_factor = feature_id_ <= 2 ? 
			(float)feature_id_ : 
			1.0f * 3.0f;

		// Momentum term is (level + 1) over the feature id, or over 3 for ids above 2, kept in
		// 0..1.
		m_d_factor = Mathf.Clamp01( m_d_factor / f_id_factor );


		float p_d_factor = Mathf.Clamp01( (float)path_dificulty / 3.0f );

		for( int i = 0; i < tricks.trick_list_.Length; ++i ) {
			float index_factor = Mathf.Clamp01((float)(i+1) / (float)tricks.trick_list_.Length);

			// Weighted mean of momentum, path and position terms, so later tricks rate harder.
			// With weights 1, feature id 3, a level worth 1, path difficulty 3 and four tricks,
			// trick 0 gets (0.667 + 1 + 0.25) / 3 = 0.639.
			float dificulty_rating = (m_d_factor * momentum_dificulty_weight_) +
									 (p_d_factor * path_dificulty_weight_) +
					                  index_factor;
			dificulty_rating /= (1.0f * momentum_dificulty_weight_) + (1.0f * path_dificulty_weight_) + 1.0f;

			
			tricks.trick_list_[i].dificulty_rating_ = dificulty_rating;
			// Harder tricks get narrower windows: half-width (0.5 - 0.4 * 0.639) * 0.5 = 0.122,
			// center lerped from 0.222 to 0.778 by 0.25 = 0.361, range 0.239 to 0.483.
			float range = Mathf.Lerp(max_trick_range_, min_trick_range_, dificulty_rating) * 0.5f;

			float center = Mathf.Lerp(range + 0.1f, 0.9f - range, index_factor );

			tricks.trick_list_[i].speed_range_ = new FloatRange(center - range, center + range);

		}
	}

}
