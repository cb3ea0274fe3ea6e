using System;
using UnityEngine;

// The scripts' debug log.
public static class StaticDbg
{
	//---------------------------------------------------------------------
	public static void __LOG(string message)
	{
		// Any exception thrown while logging stops here and never reaches the caller.
		try
		{
			Debug.Log(message);
		}
		catch (Exception)
		{
			// a debug line never breaks the game
		}
	}
}
