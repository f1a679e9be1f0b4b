using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The online arena of these tests: an OnlineArenaNPC whose encounter is an online battle (the opponent's keeper
/// standing in as trainer). The matchmaking, the name filter list and the result screen's rewards are the host's.</summary>
static class OnlineArena
{
	public static void Put(Vector3 at)
	{
		NPC opponent = Blueprint.Build("Opponent", typeof(NPC), typeof(tk2dSprite), typeof(tk2dSpriteAnimator)).GetComponent<NPC>();
		MonsterEncounter encounter = World.Put<MonsterEncounter>(new Vector3(240f, 40f, 0f), Vector2.zero, 0, e =>
		{
			e.EncounterType = EEncounterType.OnlineBattle;
			e.AutoStart = false;
			e.VariableLevel = false;
			e.PredefinedMonsters = new MonsterEncounter.EncounterConfig { Monster = new GameObject[0] };
			e.Trainer = opponent;
		});
		World.Put<OnlineArenaNPC>(at, new Vector2(64f, 64f), MainScene.InteractLayer, npc =>
		{
			npc.Encounter = encounter;
			npc.Opponent = opponent;
		});
	}
}

/// <summary>Run in the games started by these tests (DOTNET_STARTUP_HOOKS) to add two commands: "arena LEVEL" gives every
/// monster kind no base health and ten times the attack (short fights; every game does it alike), brings the party to the
/// level and puts the arena where the player stands; "leaderboard" opens the current season's leaderboard.</summary>
internal static class StartupHook
{
	public static void Initialize()
	{
		Console.SetIn(new TestCommands(Console.In));
	}

	sealed class TestCommands : TextReader
	{
		readonly TextReader input;
		public TestCommands(TextReader input) { this.input = input; }

		public override string ReadLine()
		{
			string line = input.ReadLine();
			if (line == "leaderboard")
				UIController.Instance.Leaderboard.Open(GameController.CurrentSeason);
			else if (line != null && line.StartsWith("arena ", StringComparison.Ordinal))
				Arena(int.Parse(line.Substring(6)));
			else
				return line;
			return "#";
		}

		static void Arena(int level)
		{
			var kinds = GameController.Instance.MonsterJournalList.Select(prefab => prefab.GetComponent<Monster>());
			foreach (Monster monster in kinds.Concat(PlayerController.Instance.Monsters.Active))
			{
				MonsterBaseStats stats = monster.baseStats;
				stats.health = 0;
				stats.attack = 100;
				monster.baseStats = stats;
			}
			foreach (Monster monster in PlayerController.Instance.Monsters.Active)
			{
				monster.SetLevel(level);
				monster.CalculateCurrentStats();
				monster.CurrentHealth = monster.MaxHealth;
			}
			OnlineArena.Put(PlayerController.Instance.transform.position);
		}
	}
}

/// <summary>A game in its own host process (its own Steam id, "Keeper ID", and data folder), fed commands on stdin.</summary>
sealed class OnlineGame : IDisposable
{
	readonly Process process;
	readonly List<string> lines = new List<string>();
	int screens;

	public OnlineGame(string steamDir, ulong id)
	{
		string bin = Path.GetDirectoryName(typeof(OnlineArena).Assembly.Location);
		var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(bin, "host.dll") + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = steamDir
		};
		start.Environment["STEAM_STANDIN_DIR"] = steamDir;
		start.Environment["STEAM_STANDIN_ID"] = id.ToString();
		start.Environment["STEAM_STANDIN_NAME"] = "Keeper " + id;
		start.Environment["MONSTER_SANCTUARY_DATA"] = Path.Combine(steamDir, "data-" + id);
		start.Environment["DOTNET_STARTUP_HOOKS"] = typeof(OnlineArena).Assembly.Location;
		process = Process.Start(start);
		process.OutputDataReceived += (sender, e) =>
		{
			lock (lines)
				if (e.Data != null)
				{
					lines.Add(e.Data);
					screens += e.Data == "--------------" ? 1 : 0;
				}
		};
		process.BeginOutputReadLine();
	}

	/// <summary>The last lines the game printed.</summary>
	public string Output { get { lock (lines) return string.Join("\n", lines.Skip(lines.Count - 150)); } }

	public bool Saw(string text) { lock (lines) return lines.Any(l => l.Contains(text)); }

	/// <summary>The exceptions game scripts threw (as the game logs them), with where.</summary>
	public string Exceptions
	{
		get { lock (lines) return string.Join("\n", lines.Where((l, i) => l.StartsWith("Error: System.") || i > 0 && lines[i - 1].StartsWith("Error: System.")).Distinct()); }
	}

	public void Send(params string[] commands)
	{
		foreach (string command in commands)
			process.StandardInput.WriteLine(command);
		process.StandardInput.Flush();
	}

	/// <summary>Boots to the arena with the party at the level, talks to the arena keeper and starts the search.</summary>
	public void Queue(int level)
	{
		Send("wait 10", "arena " + level, "wait 2", "Interact");
		Run(20);
		Send("Confirm");
		Run(20);
	}

	/// <summary>Runs the frames, then waits (a minute at most) until the game has printed its screen.</summary>
	public void Run(int frames)
	{
		int before;
		lock (lines) before = screens;
		Send("wait " + frames, "screen");
		for (var clock = Stopwatch.StartNew(); clock.Elapsed < TimeSpan.FromMinutes(1) && !process.HasExited; System.Threading.Thread.Sleep(2))
			lock (lines)
				if (screens > before)
					return;
		throw new TimeoutException("the game did not answer:\n" + Output);
	}

	/// <summary>Both games press Confirm (choosing monsters, striking, closing the result), or only wait (in the queue, where
	/// Confirm would cancel the search), until the condition holds.</summary>
	public static bool Play(OnlineGame a, OnlineGame b, Func<bool> until, int rounds = 1500, bool press = true)
	{
		for (int i = 0; i < rounds && !until(); i++)
			foreach (OnlineGame game in b == null ? new[] { a } : new[] { a, b })
			{
				if (press)
					game.Send("Confirm");
				game.Run(20);
			}
		return until();
	}

	/// <summary>Ends the game as its player would (end of input); 0 when no game script threw.</summary>
	public int Quit()
	{
		process.StandardInput.Close();
		process.WaitForExit(30000);
		return process.HasExited ? process.ExitCode : -1;
	}

	public void Kill()
	{
		if (!process.HasExited)
			process.Kill(true);
		process.WaitForExit(10000);
	}

	public void Dispose()
	{
		Kill();
		process.Dispose();
	}
}

public class OnlineArenaTests : IDisposable
{
	/// <summary>This test's Steam folder, where its games meet.</summary>
	readonly string steam = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "online-arena-" + Guid.NewGuid().ToString("N"))).FullName;

	public void Dispose() { Directory.Delete(steam, true); }

	/// <summary>The season's leaderboard as kept by Steam: user id -> score and details.</summary>
	Dictionary<ulong, int[]> Board()
	{
		string path = Path.Combine(steam, "board-season" + GameController.CurrentSeason + ".txt");
		return File.ReadAllLines(path).Select(l => l.Split(' ')).ToDictionary(w => ulong.Parse(w[0]), w => w.Skip(1).Select(int.Parse).ToArray());
	}

	[Fact]
	public void TwoGamesMeetExchangeTeamsPlayTheBattleOutAndBothRatingsReachTheLeaderboard()
	{
		using (var strong = new OnlineGame(steam, 7001))
		using (var weak = new OnlineGame(steam, 7002))
		{
			strong.Queue(30);
			Assert.True(strong.Saw("InSession"), strong.Output);  // no one waits: it opens a session
			weak.Queue(5);
			Assert.True(OnlineGame.Play(strong, weak, () => strong.Saw("Exploring -> Combat") && weak.Saw("Exploring -> Combat"), 50, false), weak.Output);
			Assert.True(strong.Saw("Keeper 7002") && weak.Saw("Keeper 7001"), "each sees the other keeper");
			Assert.True(OnlineGame.Play(strong, weak, () => strong.Saw("Combat -> Exploring") && weak.Saw("Combat -> Exploring")), strong.Output);
			Assert.True(strong.Saw("Won Keeper Battle!") && weak.Saw("Lost Keeper Battle"));

			Dictionary<ulong, int[]> board = Board();       // rating, team (id + 10000 * shift), visuals, wins, losses
			Assert.Equal(new[] { 1010, 1, 0 }, new[] { board[7001][0], board[7001][8], board[7001][9] });
			Assert.Equal(new[] { 1000, 0, 1 }, new[] { board[7002][0], board[7002][8], board[7002][9] });
			Assert.Equal(6, board[7002].Skip(1).Take(6).Distinct().Count(id => id > 1000));

			weak.Send("leaderboard");
			weak.Run(20);                                         // the best comes first, its details shown beside
			string shown = weak.Output.Substring(weak.Output.LastIndexOf("--- screen ---", StringComparison.Ordinal));
			Assert.True(shown.Contains("Rating: 1010") && shown.Contains("Wins: 1/1"), shown);
			Assert.True(strong.Quit() == 0, strong.Exceptions);
			Assert.True(weak.Quit() == 0, weak.Exceptions);
		}
	}

	[Fact]
	public void WhenTheOpponentsGameGoesAwayMidBattleTheGameThatStillAnswersWins()
	{
		using (var a = new OnlineGame(steam, 7011))
		using (var b = new OnlineGame(steam, 7012))
		{
			a.Queue(5);
			b.Queue(5);
			Assert.True(OnlineGame.Play(a, b, () => a.Saw("Exploring -> Combat") && b.Saw("Exploring -> Combat"), 50, false), a.Output);
			Assert.True(OnlineGame.Play(a, b, () => a.Saw("ReceiveData: 2") || b.Saw("ReceiveData: 2"), 300), a.Output);   // an action went over
			b.Kill();
			Assert.True(OnlineGame.Play(a, null, () => a.Saw("Combat -> Exploring"), 100), a.Output);
			Assert.True(a.Saw("Opponent disconnected from the session!"));   // its own connection check is answered
			Assert.Equal(new[] { 1010, 1, 0 }, Board()[7011].Where((v, i) => i == 0 || i >= 8).ToArray());
			Assert.True(a.Quit() == 0, a.Exceptions);
		}
	}

	[Fact]
	public void ABannedPlayerIsTurnedAwayFromTheArena()
	{
		File.WriteAllText(Path.Combine(steam, "board-bannedPlayers.txt"), "1 0 0 7021\n");   // ids as (high, low) pairs
		using (var banned = new OnlineGame(steam, 7021))
		{
			banned.Send("wait 10", "arena 5", "wait 2", "Interact");
			banned.Run(2);                                        // the answer comes at once (the same press closes it)
			Assert.True(banned.Saw("has been banned"), banned.Output);
			OnlineGame.Play(banned, null, () => false, 3);
			Assert.False(banned.Saw("StartPrivilegeChecks"));
			Assert.Empty(Directory.GetFiles(steam, "lobby-*"));
		}
	}
}
