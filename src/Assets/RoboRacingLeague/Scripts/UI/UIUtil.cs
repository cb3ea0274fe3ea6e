/*
 * Static UI helpers: a coroutine that downloads an image into a UI texture, plus formatting for
 * ranks, grouped numbers and truncated strings.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public static class UIUtil 
{	
	/// <summary>
	/// Reuses the current texture when its size matches the widget's localScale and otherwise
	/// creates a new one. After the download, the old texture is destroyed only if it was replaced.
	/// If the widget is gone by then, the new texture is destroyed instead.
	/// </summary>
	public static IEnumerator setExternalImageToUITexture(string path, UITexture ui_texture, bool local_source = false)
	{		
		if(ui_texture != null){
			Vector3 size = ui_texture.transform.localScale;
			
			Texture2D tex = ui_texture.mainTexture as Texture2D;
			if( tex == null ||
				(tex.height != (int)size.y || tex.width != (int)size.x) ) {
				tex = new Texture2D((int)size.x, (int)size.y, TextureFormat.ARGB32 , false);
			}
			
			// load the image
			if( local_source ){
				path = "file://"+path;
			}
			WWW www = new WWW(path);
			
			yield return www;
			www.LoadImageIntoTexture(tex);
			
			// set the loaded image to the texture if the texture is still alive
			if(ui_texture != null)
			{
				Texture2D old_tex = ui_texture.mainTexture as Texture2D;
				ui_texture.mainTexture = null;
					
				if(old_tex && tex != old_tex){
					GameObject.Destroy(old_tex);
				}
				old_tex = null;
				
				ui_texture.mainTexture = tex;
				if( www != null ) www.Dispose ();
				
				tex = null;
				www = null;
			}
			else
			{
				www.Dispose();
				GameObject.Destroy(tex);
			}
		}else{
			Debug.LogError("ui_texture == null");
		}
	}
	
	public static string ConvertRankToString(int rank)
	{
		return rank + GetRankString(rank);
	}
	
	public static string GetRankString(int rank)
	{
		// English checks the tens digit first, so 11, 12, 13 and 112 take "th" while 21 and 22
		// become 21st and 22nd. Other languages use a fixed mark chosen by the device language.
		int last_digit = rank%10;
		int tens = Mathf.FloorToInt( (float)rank/10.0f );
		int tens_digit = tens % 10;
		
		switch(Application.systemLanguage)
		{
			case SystemLanguage.English:
				if(tens_digit == 1)
					return "th";
				else if (last_digit == 1)
					return "st";
				else if(last_digit == 2)
					return "nd";
				else if (last_digit == 3)
					return "rd";
				else 
					return "th";
			case SystemLanguage.Spanish:
				return "°";
			default:
				return ".";
			
		}
	}

	public static string GetFormattedNumber( int number ) {
		// Numbers below 1000, negatives included, are not grouped; larger ones use the current
		// culture's separator, so 1234567 becomes 1,234,567.
		if( number < 1000 ) return (number+"");
		return string.Format("{0:0,0}", number);
	}
	
	public static string TruncateString(string value, int max_length)
	{
		// A longer value keeps max_length − 2 characters plus "..", so "Championship" at 8 becomes
		// "Champi..". A max_length below 2 makes Substring throw.
		if( value.Length <= max_length ) {
			return value;
		}else{
			return value.Substring(0, max_length-2)+"..";
		}
	}
}
