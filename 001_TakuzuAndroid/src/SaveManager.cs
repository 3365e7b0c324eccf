/*
 * Persists game state and settings in the app's default shared preferences. Saved games use
 * numbered keys: "GAME"+i is a presence flag and suffixes such as LEVEL, PUZZLE, SOLUTION, GAME
 * and TIME hold each part, with grids stored through ToString and rebuilt with the Grid string
 * constructor. Loading reads slots from 0 until a flag is missing and removes what it reads, so
 * saved games are consumed once. Other keys hold settings, the remaining game count, the unlimited
 * flag and first-launch state.
 */
using System;
using Android.Content;
using Android.Preferences;
using System.Collections.Generic;
using MELVINIX.Takuzu.Algorithms;
using MELVINIX.Takuzu.Model;

namespace Takuzu.Android
{
    public class SaveManager
    {
        ISharedPreferences appSharedPrefs;

        public SaveManager(Context context)
        {
            appSharedPrefs = PreferenceManager.GetDefaultSharedPreferences(context);
        }

        public void saveAll(List<Game> list)
        {
            int count = list.Count;
            ISharedPreferencesEditor prefsEditor = appSharedPrefs.Edit();
            for (int i = 0; i < count; i++)
            {
                Game grid = list[i];
                // The flag is what getGame tests; the other keys are only read when it is true.
                prefsEditor.PutBoolean("GAME" + i, true);
                prefsEditor.PutInt("GAME" + i + "LEVEL", (int)grid.GeneratedGame.Level);
                prefsEditor.PutString("GAME" + i + "PUZZLE", grid.GeneratedGame.Puzzle.ToString());
                prefsEditor.PutString("GAME" + i + "SOLUTION", grid.GeneratedGame.Solution.ToString());
                prefsEditor.PutString("GAME" + i + "GAME", grid.CurentGame.ToString());
                prefsEditor.PutString("GAME" + i + "TIME", grid.Time.ToString());
            }
            // The slot after the last one is cleared, so games from an earlier, longer save end
            // the list there. One commit writes all games together.
            prefsEditor.Remove("GAME" + count);
            prefsEditor.Commit();
        }

        public List<Game> getAllGame()
        {
            List<Game> result = new List<Game>();
            int position = 0;
            // One editor collects removals for every loaded slot and commits them once after the
            // loop, so nothing is deleted until all games are read.
            ISharedPreferencesEditor edit = appSharedPrefs.Edit();

            Game tmp;
            // Stops at the first missing slot; e.g. with flags at 0, 1 and 3, only games 0 and 1
            // are returned.
            while ((tmp = getGame(position, edit)) != null)
            {
                result.Add(tmp);
                position++;
            }
            edit.Commit();
            return result;
        }

        private Game getGame(int position, ISharedPreferencesEditor edit)
        {
            // Returns null when the flag is absent; that is the loop end condition in getAllGame.
            if (!appSharedPrefs.GetBoolean("GAME" + position, false))
            {
                return null;
            }
            Game game = new Game();

            GeneratorResult tmp = new GeneratorResult();
            // Missing parts fall back to level 0, empty grid strings and time 0.
            tmp.Level = (Level)appSharedPrefs.GetInt("GAME" + position + "LEVEL", 0);
            tmp.Puzzle = new Grid(appSharedPrefs.GetString("GAME" + position + "PUZZLE", string.Empty));
            tmp.Solution = new Grid(appSharedPrefs.GetString("GAME" + position + "SOLUTION", string.Empty));
            game.GeneratedGame = tmp;

            game.CurentGame = new Grid(appSharedPrefs.GetString("GAME" + position + "GAME", string.Empty));
            // Time is stored as text, so it is parsed back; Int32.Parse throws if the text is not
            // an integer.
            game.Time = Int32.Parse(appSharedPrefs.GetString("GAME" + position + "TIME", "0"));

            // Removals are only queued on the caller's editor and take effect when getAllGame
            // commits.
            edit.Remove("GAME" + position);
            edit.Remove("GAME" + position + "LEVEL");
            edit.Remove("GAME" + position + "PUZZLE");
            edit.Remove("GAME" + position + "SOLUTION");
            edit.Remove("GAME" + position + "GAME");
            edit.Remove("GAME" + position + "TIME");
            return game;
        }

        public void saveConnectGG(bool tryGGConnection)
        {
            ISharedPreferencesEditor prefsEditor = appSharedPrefs.Edit();
            prefsEditor.PutBoolean("GGConnect", tryGGConnection);
            prefsEditor.Commit();
        }

        public bool getGGconnection()
        {
            return appSharedPrefs.GetBoolean("GGConnect", false);
        }

        public void saveOptions(bool error, bool sound)
        {
            ISharedPreferencesEditor prefsEditor = appSharedPrefs.Edit();
            prefsEditor.PutBoolean("OptionError", error);
            prefsEditor.PutBoolean("OptionSound", sound);
            prefsEditor.Commit();
        }

        public bool getOptionError()
        {
            return appSharedPrefs.GetBoolean("OptionError", true);
        }

        public bool getOptionSound()
        {
            return appSharedPrefs.GetBoolean("OptionSound", true);
        }

        public void removeFromGameCount(int nb)
        {
            // The count starts at 50 when never saved; e.g. the first removeFromGameCount(1)
            // stores 49.
            int nbLeft = appSharedPrefs.GetInt("NB_GAME", 50);
            appSharedPrefs.Edit().PutInt("NB_GAME", nbLeft - nb).Commit();
        }

        public void addFromGameCount(int nb)
        {
            int nbLeft = appSharedPrefs.GetInt("NB_GAME", 50);
            appSharedPrefs.Edit().PutInt("NB_GAME", nbLeft + nb).Commit();
        }

        public int getNBGameLeft()
        {
            return appSharedPrefs.GetInt("NB_GAME", 50);
        }

        public void putUnlimited()
        {
            appSharedPrefs.Edit().PutBoolean("unlimited", true).Commit();
        }

        public bool getUnlimited()
        {
            return appSharedPrefs.GetBoolean("unlimited", false);
        }

        public bool isFirstLaunch()
        {
            // True only for the first call ever: that call stores false, so every later call reads
            // false.
            if (appSharedPrefs.GetBoolean("FIRST_LAUNCH", true))
            {
                appSharedPrefs.Edit().PutBoolean("FIRST_LAUNCH", false).Commit();
                return true;
            }
            return appSharedPrefs.GetBoolean("FIRST_LAUNCH", true);
        }

        /// <summary>
        /// Reads a key separate from GGConnect, and defaults to true rather than false.
        /// </summary>
        public bool isGPGConnected()
        {
            return appSharedPrefs.GetBoolean("GOOGLEPLAYGAME", true);
        }

        public void GPGConnection(bool connect)
        {
            appSharedPrefs.Edit().PutBoolean("GOOGLEPLAYGAME", connect).Commit();
        }
    }
}
