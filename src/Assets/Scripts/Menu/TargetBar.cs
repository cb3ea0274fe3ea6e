/*
 * Builds a fixed row of 25 bar sprites cloned from a prefab, centered on this transform. SetScale
 * then shows a centered odd number of them and sets each bar's height, vertical position and
 * gradient color from where it sits between two marker transforms.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetBar : CustomMonoBehaviour
{
	private const int num_bars_ = 25;
	private const float bar_spacing_ = 1;

	public UISprite target_bar_prefab_;

	public float bar_height_min_ = 28;

	public float bar_height_max_ = 64;

	public Gradient color_gradient_;

	private List<UISprite> Bars { get; set; }

	private float BarWidth { get; set; }

	private float BarWidthTotal
	{
		get { return BarWidth + bar_spacing_; }
	}

	public void Awake()
	{
		Initialize();
	}

	private void Initialize()
	{
		BarWidth = target_bar_prefab_.cachedTransform.localScale.x;

		Bars = new List<UISprite>();

		// With 25 bars, i runs from -12 to 12, and bar i sits i bar-widths plus spacing from the
		// center.
		int i_max = (num_bars_ - 1) / 2;

		for(int i = -i_max; i <= i_max; ++i)
		{
			UISprite bar = Instantiate(target_bar_prefab_) as UISprite;
			bar.transform.parent = transform;
			bar.transform.localPosition = new Vector3(i * (BarWidth + bar_spacing_), 0, 0);
			bar.transform.localScale = target_bar_prefab_.cachedTransform.localScale;
			bar.gameObject.SetActive(true);

			Bars.Add(bar);
		}

		target_bar_prefab_.gameObject.SetActive(false);
	}

	public void SetScale(float scale, Transform minPosition, Transform maxPosition)
	{
		Vector3 range = maxPosition.position - minPosition.position;
		float rangeX = maxPosition.position.x - minPosition.position.x;

		int numVisibleBars = Mathf.FloorToInt(scale / BarWidthTotal);
		// Forces an odd count so the center bar always has equal neighbors: for example, BarWidth
		// 9 gives a total of 10, and scale 84 gives 8, bumped to 9, so bars with |i| <= 4 show.
		numVisibleBars += 1 - (numVisibleBars % 2);

		int numVisibleBarsHalf = numVisibleBars / 2;

		int i_max = (num_bars_ - 1) / 2;

		int index = 0;

		for(int i = -i_max; i <= i_max; ++i)
		{
			bool visible = Mathf.Abs(i) <= numVisibleBarsHalf;
			UISprite bar = Bars[index];
			bar.gameObject.SetActive(visible);

			// Hidden bars are still positioned and scaled. The x fraction between the markers
			// places the bar on the line between them and, clamped by Lerp, sets its height.
			float factor = (bar.gameObject.transform.position.x - minPosition.position.x) / rangeX;
			Vector3 targetPosition = minPosition.position + factor * range;
			bar.transform.position = VectorUtil.setY(bar.transform.position, targetPosition.y);

			bar.transform.localScale = VectorUtil.setY(bar.transform.localScale, Mathf.Lerp(bar_height_min_, bar_height_max_, factor));

			// Color runs from the gradient start at the center to its end at the outermost visible
			// bar; Max avoids dividing by zero when only one bar shows.
			float f = (Mathf.Abs(i)) / Mathf.Max(1f, numVisibleBarsHalf);
			bar.color = color_gradient_.Evaluate(f);
			++index;
		}
	}
}
