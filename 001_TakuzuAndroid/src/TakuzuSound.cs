/*
 * Preloads a set of raw sound resources into a SoundPool and plays them by resource ID.
 */
using Android.Content;
using Android.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Takuzu.Android
{
    public class TakuzuSound
    {
        public SoundPool soundPool;
        public System.Collections.Generic.Dictionary<int, int> soundIDs;

        public TakuzuSound(Context context, ICollection<int> resourceIDs)
        {
            soundPool = new SoundPool(resourceIDs.Count, Stream.Music, 0);
            // Maps each resource ID to its pool sound ID, closing each file descriptor after Load
            // returns.
            soundIDs = resourceIDs.ToDictionary(rid => rid, rid => { using (var afd = context.Resources.OpenRawResourceFd(rid)) return soundPool.Load(afd, 1); });
        }

        public void PlaySound(int resourceID)
        {
            // Throws KeyNotFoundException for an ID not passed to the constructor.
            soundPool.Play(soundIDs[resourceID], 1f, 1f, 1, 0, 1);
        }
    }
}
