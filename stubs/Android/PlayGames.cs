// Stand-in of Google Play Games (a sign-in service), not the real thing: a client that signs in
// at once, and achievements and scores that are recorded and logged instead of sent.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.StandIn;

namespace Android.Gms.Common
{
	public class ConnectionResult
	{
		public bool HasResolution { get; set; }
		public void StartResolutionForResult(Activity activity, int requestCode) { activity.StartActivityForResult(new Intent("com.google.android.gms.signin.RESOLVE"), requestCode); }
	}

	public interface IGooglePlayServicesClientOnConnectionFailedListener
	{
		void OnConnectionFailed(ConnectionResult result);
	}
}

namespace Android.Gms.Common.Apis
{
	public class Api { internal Api() { } }
	public class Scope { internal Scope() { } }

	public interface IGoogleApiClientConnectionCallbacks
	{
		void OnConnected(Bundle connectionHint);
		void OnConnectionSuspended(int cause);
	}

	public interface IGoogleApiClientOnConnectionFailedListener
	{
		void OnConnectionFailed(ConnectionResult result);
	}

	public interface IGoogleApiClient
	{
		bool IsConnected { get; }
		void Connect();
		void Disconnect();
	}

	public class GoogleApiClientBuilder
	{
		readonly IGoogleApiClientConnectionCallbacks callbacks;
		/// <summary>
		/// The failure listener is dropped, so sign-in never fails here, whereas Google Play Games
		/// can report a failed connection, for example when the user is not signed in.
		/// </summary>
		public GoogleApiClientBuilder(Context context, IGoogleApiClientConnectionCallbacks connectedListener, IGoogleApiClientOnConnectionFailedListener connectionFailedListener) { callbacks = connectedListener; }
		public GoogleApiClientBuilder AddApi(Api api) { return this; }
		public GoogleApiClientBuilder AddScope(Scope scope) { return this; }
		public IGoogleApiClient Build() { return new Client(callbacks); }

		class Client : IGoogleApiClient
		{
			readonly IGoogleApiClientConnectionCallbacks callbacks;
			public Client(IGoogleApiClientConnectionCallbacks callbacks) { this.callbacks = callbacks; }
			public bool IsConnected { get; private set; }

			/// <summary>Signs in and calls OnConnected on the UI queue.</summary>
			public void Connect()
			{
				Device.Post(() =>
				{
					if (IsConnected) return;
					IsConnected = true;
					Device.Log("play games: signed in");
					callbacks.OnConnected(null);
				});
			}

			public void Disconnect()
			{
				if (IsConnected) Device.Log("play games: signed out");
				IsConnected = false;
			}
		}
	}
}

namespace Android.Gms.AppStates
{
	public static class AppStateManager
	{
		public static readonly Api Api = new Api();
		public static readonly Scope ScopeAppState = new Scope();
	}
}

namespace Android.Gms.Games
{
	public static class GamesClass
	{
		public static readonly Api Api = new Api();
		public static readonly Scope ScopeGames = new Scope();
		public static readonly AchievementsApi Achievements = new AchievementsApi();
		public static readonly LeaderboardsApi Leaderboards = new LeaderboardsApi();

		/// <summary>What was sent, e.g. "unlock achievement_easy_mode" or "score score_easy_16 75000".</summary>
		public static readonly List<string> Sent = new List<string>();

		internal static void Send(IGoogleApiClient client, string what)
		{
			if (!client.IsConnected) throw new InvalidOperationException("GoogleApiClient is not connected yet.");
			lock (Sent) Sent.Add(what);
			Device.Log("play games: " + what);
		}

		public class AchievementsApi
		{
			public void Unlock(IGoogleApiClient client, string id) { Send(client, "unlock " + id); }
			public void Increment(IGoogleApiClient client, string id, int numSteps) { Send(client, "increment " + id + " " + numSteps); }
			public Intent GetAchievementsIntent(IGoogleApiClient client) { return new Intent("com.google.android.gms.games.VIEW_ACHIEVEMENTS"); }
		}

		public class LeaderboardsApi
		{
			/// <summary>
			/// Returns nothing and only records and logs the score, where the real call returns a
			/// PendingResult to wait on.
			/// </summary>
			public void SubmitScoreImmediate(IGoogleApiClient client, string leaderboardId, long score) { Send(client, "score " + leaderboardId + " " + score); }
			public Intent GetLeaderboardIntent(IGoogleApiClient client, string leaderboardId) { return new Intent("com.google.android.gms.games.VIEW_LEADERBOARD_SCORES").PutExtra("leaderboard", leaderboardId); }
			public Intent GetAllLeaderboardsIntent(IGoogleApiClient client) { return new Intent("com.google.android.gms.games.VIEW_LEADERBOARDS"); }
		}
	}
}
