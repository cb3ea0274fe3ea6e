/*
 * Static vector helpers: axis masking, screen scaling, exact comparisons and cubic curve sampling.
 * getHermitePoint and getBezierPoint evaluate one segment from four control points. The Distance
 * methods walk a segment in fixed t steps to sum its length and return cumulative fractions.
 * getFactorAtDistance walks a Bézier segment the same way to turn an arc length back into t.
 */
using UnityEngine;

public static class VectorUtil
{
	public static Vector3 	NoY(Vector3 vec){ vec.y = 0; 	return vec; }
	public static Vector3 	NoZ(Vector3 vec){ vec.z = 0; 	return vec; }
	public static Vector3 	NoX(Vector3 vec){ vec.x = 0; 	return vec; }
	
	/// <summary>
	/// Scales by half the screen size, so on a 1920-wide screen x = 1 becomes 960 and x = -1
	/// becomes -960.
	/// </summary>
	public static Vector3 	ToScreen(Vector3 vec){ 
		vec.x *= Screen.width * 0.5f;
		vec.y *= Screen.height * 0.5f;
		return vec; 
	}
	
	/// <summary>
	/// Divides by the full screen size, not half, so x = 960 on a 1920-wide screen gives 0.5.
	/// </summary>
	public static Vector3 	ToScreenFactor(Vector3 vec){ 
		vec.x /= Screen.width;
		vec.y /= Screen.height;
		return vec; 
	}
	
	/// <summary>
	/// Exact equality per component with no tolerance, so values that differ only by float rounding
	/// compare unequal.
	/// </summary>
	public static bool 	Compare( Vector3 v_1, Vector3 v_2 ){
		return (v_1.x == v_2.x && v_1.y == v_2.y && v_1.z == v_2.z);
	}
	
	public static Vector3 	Vec2ToVec3(Vector2 vec_2, bool swap_yz){
		return Vec2ToVec3(vec_2, swap_yz, 0);
	}
	/// <summary>
	/// With swap_yz set, the 2D y goes into z and the spare value fills y, placing the point on the
	/// XZ plane; otherwise the spare value fills z.
	/// </summary>
	public static Vector3 	Vec2ToVec3(Vector2 vec_2, bool swap_yz, float spare_zy_value_) {
		if(swap_yz){
			return new Vector3(vec_2.x, spare_zy_value_, vec_2.y);
		}else{
			return new Vector3(vec_2.x, vec_2.y, spare_zy_value_);
		}
	}
	
	public static bool 		isZero (Vector3 vec){
		return (vec.x == 0 && vec.y == 0 && vec.z == 0);
	}
	
	/// <summary>
	/// The coefficients expand to d·t³ − e·t² + a·t + p_1. This passes p_1 at t = 0 and p_2 at t =
	/// 1, with end tangents (p_2 − p_0)/2 and (p_3 − p_1)/2, so p_0 and p_3 only shape the
	/// tangents.
	/// </summary>
	public static Vector3 	getHermitePoint( float factor, Vector3 p_0, Vector3 p_1, Vector3 p_2, Vector3 p_3 ){
		Vector3 a = ((p_2-p_0)*0.5f);
		Vector3 b = (p_1-p_2);
		Vector3 c = a+b;
		Vector3 d = ((p_3-p_1)*0.5f) + c + b;
		Vector3 e = c + d;
		
		return ((d*factor - e)*factor + a )*factor + p_1;
	}
	
	/// <summary>
	/// Sums chord lengths between samples taken every step_factor of t and records the running
	/// total after each step that moved. equalized_perc holds those totals divided by the full
	/// length, so four equal steps give 0.25, 0.5, 0.75 and 1. A zero-length curve returns 0 and an
	/// empty array.
	/// </summary>
	public static float 	getHermiteDistance( float step_factor, Vector3 p_0, Vector3 p_1, Vector3 p_2, Vector3 p_3, out float[] equalized_perc ){
		float distance = 0;
		
		// equilize per unit distance
		float[] distance_travel = new float[(int)(1.0f/step_factor)+1];
		int num_sub_paths = 0;
		Vector3 prev_point = Vector3.zero;
		Vector3 cur_point = Vector3.zero;
		// A pass slightly past t = 1 is clamped to the end point, so the last stretch is still
		// measured when the float sum of steps lands just below 1.
		for(float i=0; i <= 1.0f + step_factor; i+=step_factor){
			if(i - step_factor >= 1.0f) break;
			
			cur_point = getHermitePoint( Mathf.Clamp01 (i), p_0, p_1, p_2, p_3 );
			float f = 0;
			if(i != 0){
				f = Vector3.Distance(prev_point, cur_point);
			}
			distance += f;
			
			if(f != 0){ 
				if(num_sub_paths == 0 || distance != distance_travel[num_sub_paths-1]){
					distance_travel[num_sub_paths] = distance;
					num_sub_paths++;
				}
			}
			prev_point = cur_point;
		}
		
		// return the equilized
		equalized_perc = new float[num_sub_paths];
		for(uint i=0; i<num_sub_paths; ++i){
			equalized_perc[i] = (distance_travel[i]/distance);
		}
		
		
		return distance;
	}
	
	
	/// <summary>
	/// Cubic Bernstein weights (1−t)³, 3t(1−t)², 3t²(1−t) and t³: the curve starts at p_0, ends at
	/// p_3, and is only pulled by p_1 and p_2.
	/// </summary>
	public static Vector3 	getBezierPoint( float factor, Vector3 p_0, Vector3 p_1, Vector3 p_2, Vector3 p_3 ){
		float ONE_MIN_FACTOR = (1.0f - factor);
		float factor2 = ONE_MIN_FACTOR * ONE_MIN_FACTOR;
		float factor3 = factor2 * ONE_MIN_FACTOR;
		
		return  (factor3) * p_0 /* q(0) */
				+  3.0f * factor * (factor2) * p_1 /* q(1) */
				+  3.0f * (factor*factor) * ONE_MIN_FACTOR * p_2 /* q(2) */
				+ (factor*factor) * factor * p_3; /* q(3) */	
	}
	
	public static float 	getBezierDistance( float step_factor, Vector3 p_0, Vector3 p_1, Vector3 p_2, Vector3 p_3, out float[] equalized_perc ){
		// get length and store trough the way
		float distance = 0.0f;
		
		float[] distance_travel = new float[(int)(1.0f/step_factor)+2];
		int num_sub_paths = 0;
		Vector3 prev_point = Vector3.zero;
		Vector3 cur_point = Vector3.zero;
		
		for(float i=0; i <= 1.0f + step_factor; i+=step_factor)
		{
			if(i - step_factor >= 1.0f) break;
			
			cur_point = getBezierPoint( Mathf.Clamp01(i), p_0, p_1, p_2, p_3 );
			float f = 0;
			
			if(i != 0){
				f = Vector3.Distance( prev_point, cur_point );
			}
			distance += f;
			if( f != 0 )
			{ 
				if( 
					num_sub_paths == 0 
					|| distance != distance_travel[num_sub_paths-1] 
				){
					distance_travel[num_sub_paths] = distance;
					num_sub_paths++;
				}
			}
			prev_point = cur_point;
		}
		equalized_perc = new float[num_sub_paths];
		// store only those than have unit length (eliminate) linear segments
		for(uint i=0; i<num_sub_paths; ++i){
			equalized_perc[i] = (distance_travel[i]/distance);
		}
			
		return distance;
	}
	
	/// <summary>
	/// Accumulates chord lengths until the total reaches target_distance, then interpolates t
	/// linearly within that step. For example, with step 0.1, a length of 2.0 reached at t = 0.2
	/// and a next step of 1.0, a target of 2.5 returns 0.25 with distance_travelled_ 2.5. A target
	/// beyond the full length returns 1 and the full length.
	/// </summary>
	public static float 	getFactorAtDistance( float target_distance, out float distance_travelled_,
		float step_factor, Vector3 p_0, Vector3 p_1, Vector3 p_2, Vector3 p_3 ){
		// get length and store trough the way
		float distance = 0;
		
		Vector3 prev_point = Vector3.zero;
		Vector3 cur_point = Vector3.zero;
		float prev_i = 0;
		
		for(float i=0; i <= 1.0f + step_factor; i+=step_factor)
		{
			float i_clamped = Mathf.Clamp01(i);
			
			cur_point = getBezierPoint( i_clamped, p_0, p_1, p_2, p_3 );
			
			if(i != 0)
			{
				float f = Vector3.Distance( prev_point, cur_point );
				if( distance + f >= target_distance )
				{
					float remaining_distance = Mathf.Clamp01( (target_distance-distance) / f );
					distance_travelled_ = Mathf.Lerp(distance, distance + f, remaining_distance);
					return Mathf.Lerp(prev_i, i_clamped, remaining_distance);
				}
				distance += f;
			}
			
			prev_i = i_clamped;
			
			prev_point = cur_point;
			
			if(i >= 1.0f){ break;}
		}
		
		// bad target distance so just give the last factor back
		distance_travelled_ = distance;
		return 1.0f;
	}
	
	/// <summary>
	/// Projects test_position onto p_1→p_2 as an unclamped fraction: 0 at p_1, 1 at p_2, negative
	/// before p_1 and above 1 past p_2. A line shorter than 0.01 returns 1.
	/// </summary>
	public static float 	getLineFactorFromPoint( Vector3 test_position, Vector3 p_1, Vector3 p_2 ){
		Vector3 line = p_2 - p_1;
		Vector3 test_vec = test_position - p_1;
		
		float dot = Vector3.Dot(line, test_vec);
		float dot2 = Vector3.Dot(line,line);
		
		if(dot2 < 0.0001f){
			return 1.0f;	
		}
		
		return (dot / dot2);
	}
	
	/// <summary>
	/// center is the mean of the children's world positions, and max_vec is the largest absolute
	/// offset from it per axis. For example, children at x = 0, 0 and 6 give center.x 2 and
	/// max_vec.x 4. With no children, both are zero.
	/// </summary>
	public static void getCenterAndMaxFromChildren(Transform parent, out Vector3 center, out Vector3 max_vec ){
		int child_count = parent.childCount;
		
		if(child_count<=0){
			center = Vector3.zero;
			max_vec = Vector3.zero;
			return;
		}
		
		Vector3 vec = Vector3.zero;
		Vector3 max = Vector3.zero;
		Vector3 avg = Vector3.zero;
		
		for(int i=0; i<child_count; ++i){
			vec = parent.GetChild(i).position;
			avg += vec;
		}
		center = avg/child_count;
		
		for(int i=0; i<child_count; ++i){
			vec = parent.GetChild(i).position - center;
			max.x = Mathf.Max(max.x, vec.x<0?-vec.x:vec.x);
			max.y = Mathf.Max(max.y, vec.y<0?-vec.y:vec.y);
			max.z = Mathf.Max(max.z, vec.z<0?-vec.z:vec.z);
		}
		
		max_vec = max;
	}
	
	public static Vector3 setX(Vector3 vec, float x){
		vec.x = x;
		return vec;
	}

	public static Vector3 setY(Vector3 vec, float y){
		vec.y = y;
		return vec;
	}
	
	/// <summary>
	/// Caps the length of vec at the smaller of the two magnitudes, so limits of length 3 and 5 cap
	/// it at 3.
	/// </summary>
	public static Vector3 	ClampMin(Vector3 vec, Vector3 min_1, Vector3 min_2){
		float fClamp_1 = min_1.magnitude;
		float fClamp_2 = min_2.magnitude;
		
		return fClamp_1 > fClamp_2 ? Vector3.ClampMagnitude(vec, fClamp_2) : Vector3.ClampMagnitude(vec, fClamp_1);
	}
}
