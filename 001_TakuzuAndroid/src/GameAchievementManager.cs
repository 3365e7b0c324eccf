/*
 * Sends finished-game results to Google Play Games through a shared API client and opens its
 * leaderboard and achievement screens. A solve is turned into achievement unlocks that depend on
 * difficulty and solve time, into increments of three counting achievements, and into a
 * leaderboard score. The leaderboard is picked from the difficulty and the grid size. All string
 * IDs are read from the app resources of the stored context. The screen-opening methods cast that
 * context to MainActivity, so the manager must be built with a MainActivity.
 */
namespace Takuzu.Android
{
    using global::Android.Content;
    using global::Android.Gms.Common;
    using global::Android.Gms.Common.Apis;
    using global::Android.Gms.Games;
    using global::Android.Support.V4.App;

    using MELVINIX.Takuzu.Algorithms;

    public class GameAchievementManager
    {
        /// <summary>
        /// Speed threshold in seconds for Level.One, compared with a strict less-than: 599 seconds
        /// earns the speedy unlock, while 600 does not.
        /// </summary>
        static int TIMELVL1 = 600;

        /// <summary>
        /// Speed threshold in seconds for Level.Two.
        /// </summary>
        static int TIMELVL2 = 900;

        /// <summary>
        /// Speed threshold in seconds for Level.Three.
        /// </summary>
        static int TIMELVL3 = 1200;
        /// <summary>
        /// Every Achievements and Leaderboards call is made through this client.
        /// </summary>
        IGoogleApiClient mGoogleApiClient;
        /// <summary>
        /// Used to read the resource strings. It is cast to MainActivity when a Play Games screen
        /// is launched.
        /// </summary>
        Context mContext;
        public GameAchievementManager(Context context, IGoogleApiClient googleApiClient)
        {

            this.mContext = context;
            this.mGoogleApiClient = googleApiClient;
        }

        /// <summary>
        /// For each of the three levels, the mode achievement is always unlocked and the speedy one
        /// is added when timeSec is under that level's threshold. For example, Level.Two in 850
        /// seconds unlocks both medium achievements, but 900 seconds unlocks only the mode one. Any
        /// other Level value unlocks nothing.
        /// </summary>
        public void sendAchivement(int timeSec, Level level)
        {
            switch (level)
            {
                case Level.One:
                    GamesClass.Achievements.Unlock(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_easy_mode));
                    if (timeSec < TIMELVL1)
                    {
                        GamesClass.Achievements.Unlock(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_easy_speedy));
                    }

                    break;

                case Level.Two:
                    GamesClass.Achievements.Unlock(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_medium_mode));
                    if (timeSec < TIMELVL2)
                    {
                        GamesClass.Achievements.Unlock(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_medium_speedy));
                    }

                    break;

                case Level.Three:
                    GamesClass.Achievements.Unlock(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_hard_mode));
                    if (timeSec < TIMELVL3)
                    {
                        GamesClass.Achievements.Unlock(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_hard_speedy));
                    }

                    break;
            }
        }

        /// <summary>
        /// The same amount nbgame is added to each of the three counting achievements, so they
        /// always advance together.
        /// </summary>
        public void incrementNBGame(int nbgame)
        {
            GamesClass.Achievements.Increment(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_TakuzuFanatic), nbgame);
            GamesClass.Achievements.Increment(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_Animal_Poussin_Take_It_Easy), nbgame);           
            GamesClass.Achievements.Increment(this.mGoogleApiClient, this.mContext.Resources.GetString(Resource.String.achievement_Laborer_Puma_Zzzzzz), nbgame);
        }

        /// <summary>
        /// A size of exactly 12 selects the 12 board, and any other size selects the 16 board.
        /// Seconds are converted to milliseconds before submission, so a 95-second solve is sent as
        /// 95000. A level outside the three cases submits nothing.
        /// </summary>
        public void submitScore(Level level, int sec, int size)
        {
            string scoreTopId;
            switch (level)
            {
                case Level.One:
                    if (size == 12)
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_easy_12);
                    }
                    else
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_easy_16);
                    }

                    GamesClass.Leaderboards.SubmitScoreImmediate(this.mGoogleApiClient, scoreTopId, sec*1000);
                    break;

                case Level.Two:
                    if (size == 12)
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_medium_12);
                    }
                    else
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_medium_16);
                    }

                    GamesClass.Leaderboards.SubmitScoreImmediate(this.mGoogleApiClient, scoreTopId, sec*1000);
                    break;

                case Level.Three:
                    if (size == 12)
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_hard_12);
                    }
                    else
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_hard_16);
                    }

                    GamesClass.Leaderboards.SubmitScoreImmediate(this.mGoogleApiClient, scoreTopId, sec*1000);
                    break;
            }
        }

        public void showLeaderBoard(int size, Level level)
        {
            // The variable starts as null so that a level outside the three cases leaves it unset
            // and opens no screen.
            string scoreTopId = null;

            switch (level)
            {
                case Level.One:
                    if (size == 12)
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_easy_12);
                    }
                    else
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_easy_16);
                    }
                    break;
                case Level.Two:
                    if (size == 12)
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_medium_12);
                    }
                    else
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_medium_16);
                    }
                    break;
                case Level.Three:
                    if (size == 12)
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_hard_12);
                    }
                    else
                    {
                        scoreTopId = this.mContext.Resources.GetString(Resource.String.score_hard_16);
                    }
                    break;
            }

            // The literal 20 is the request code the launched screen reports back with to
            // MainActivity.
            if (scoreTopId != null)
            {
                ((MainActivity)this.mContext).StartActivityForResult(GamesClass.Leaderboards.GetLeaderboardIntent(this.mGoogleApiClient, scoreTopId), 20);
            }
        }

        public void showAllLeaderBoard()
        {
            // The leaderboard list slides in using the app's right_in and right_out animations,
            // and it is launched with request code 21.
            var bundleAnim = ActivityOptionsCompat.MakeCustomAnimation(this.mContext, Resource.Animation.right_in, Resource.Animation.right_out).ToBundle();
            ((MainActivity)this.mContext).StartActivityForResult(GamesClass.Leaderboards.GetAllLeaderboardsIntent(this.mGoogleApiClient), 21,bundleAnim);
        }

        public void showAllAchivements()
        {
            // This uses the same slide animation as the leaderboard list, with request code 23.
            var bundleAnim = ActivityOptionsCompat.MakeCustomAnimation(this.mContext, Resource.Animation.right_in, Resource.Animation.right_out).ToBundle();

            ((MainActivity)this.mContext).StartActivityForResult(GamesClass.Achievements.GetAchievementsIntent(this.mGoogleApiClient), 23,bundleAnim);
        }
    }
}
