// Stand-in for OpenKit's score server (plug-in not available here): a plain text store under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace OpenKit
{
	// openkit_scores.txt, one tab-separated line each: "score lb userId nick value metadata display" (a user's best per board)
	// or "login userId nick" (that user has signed in on this device).
	internal static class OKStore
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "openkit_scores.txt"); } }

		// The current user's nick: environment variable OPENKIT_USER, default "Player"; the id derives from it.
		internal static string CurrentNick
		{
			get
			{
				string nick = Clean(Environment.GetEnvironmentVariable("OPENKIT_USER"));
				return nick.Length == 0 ? "Player" : nick;
			}
		}

		internal static string IdOf(string nick) { return "ok-" + nick.ToLowerInvariant(); }

		static string Clean(string s) { return (s ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim(); }

		static List<string[]> Read()
		{
			if (!File.Exists(FilePath))
			{
				return new List<string[]>();
			}
			return File.ReadAllLines(FilePath).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList();
		}

		static void Write(List<string[]> lines) { File.WriteAllLines(FilePath, lines.Select(l => string.Join("\t", l))); }

		internal static OKUser CurrentUser()
		{
			string id = IdOf(CurrentNick);
			return Read().Any(l => l[0] == "login" && l[1] == id) ? new OKUser(id, CurrentNick) : null;
		}

		internal static void SignIn()
		{
			List<string[]> lines = Read();
			string id = IdOf(CurrentNick);
			if (!lines.Any(l => l[0] == "login" && l[1] == id))
			{
				lines.Add(new[] { "login", id, CurrentNick });
				Write(lines);
			}
			Debug.Log("OpenKit: signed in as " + CurrentNick);
		}

		// Keeps the score when it beats the user's stored best on that board.
		internal static void Submit(OKScore score, OKUser user)
		{
			List<string[]> lines = Read();
			string lb = score.LeaderboardID.ToString();
			int old = lines.FindIndex(l => l[0] == "score" && l[1] == lb && l[2] == user.OKUserID);
			if (old >= 0 && long.Parse(lines[old][4]) >= score.scoreValue)
			{
				return;
			}
			string[] line = { "score", lb, user.OKUserID, user.UserNick, score.scoreValue.ToString(), score.metadata.ToString(), Clean(score.displayString) };
			if (old >= 0)
			{
				lines[old] = line;
			}
			else
			{
				lines.Add(line);
			}
			Write(lines);
		}

		// Every score of the board, best first, with its rank (1 = best; equal values keep submit order).
		internal static List<OKScore> Ranked(int leaderboard_id)
		{
			string lb = leaderboard_id.ToString();
			List<OKScore> scores = Read().Where(l => l[0] == "score" && l[1] == lb).Select(l => new OKScore(long.Parse(l[4]), leaderboard_id)
			{
				user = new OKUser(l[2], l[3]),
				metadata = int.Parse(l[5]),
				displayString = l[6]
			}).OrderByDescending(s => s.scoreValue).ToList();
			for (int i = 0; i < scores.Count; ++i)
			{
				scores[i].scoreRank = i + 1;
			}
			return scores;
		}

		// Every user known to the store but the current one.
		internal static List<string> OtherUserIds()
		{
			string id = IdOf(CurrentNick);
			return Read().Where(l => l[0] == "login" || l[0] == "score").Select(l => l[0] == "login" ? l[1] : l[2]).Where(u => u != id).Distinct().ToList();
		}
	}
}
