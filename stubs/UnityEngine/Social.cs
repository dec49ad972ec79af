// Stand-in for the engine's Social API: the local user is signed in from PLAYER_NAME / PLAYER_ID, and achievement
// progress is kept (highest per id) in `Progress` instead of going to a platform.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		string userName { get; }
		string id { get; }
	}
}

namespace UnityEngine {
	public static class Social {
		class LocalUser : ILocalUser {
			// Read at each access: tests change the variables.
			public string userName => Environment.GetEnvironmentVariable("PLAYER_NAME") is string s && s != "" ? s : "Player";
			public string id => Environment.GetEnvironmentVariable("PLAYER_ID") is string s && s != "" ? s : "local-player";
		}

		static readonly LocalUser user = new LocalUser();
		public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

		public static ILocalUser localUser => user;

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			if (!Progress.TryGetValue(achievementID, out var old) || progress > old) Progress[achievementID] = progress;
			callback?.Invoke(true);
		}
	}
}
