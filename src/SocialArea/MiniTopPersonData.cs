/*
 * Row data for a mini leaderboard: a person with a score and a place, where 0 means no cup.
 * CompareTo orders by descending score. obj2.Score - Score is positive when the other person
 * scores higher, so higher scores sort first, and objects of other types compare equal. Dummy rows
 * take their score from DUMMMY_SCORES by index; index 1 gives 3000, and any index past the end
 * uses the first entry.
 */
using System;

namespace SocialArea
{
    public class MiniTopPersonData : PersonDispalyData , IComparable
    {
        public static readonly int[] DUMMMY_SCORES = new int[]
        {
            3000,
            3000,
            6000
        };

        public int Score;
        public int Place;

        public MiniTopPersonData()
        {

        }

        public MiniTopPersonData(SocialProfile profile, int points) : base(profile)
        {
            Score = points;
        }

        public MiniTopPersonData(FriendProgress progress) : base(progress.profile)
        {
            Score = progress.Score;
        }

        public int CompareTo(object obj)
        {
            MiniTopPersonData obj2 = obj as MiniTopPersonData;
            if (obj2 != null)
            {
                return obj2.Score - Score; //обратный порядок сортировки
            }
            return 0; 
        }

        /// <summary>
        /// Copies the profile fields and the score but not Place; IsPlayer comes from the argument,
        /// not from the input.
        /// </summary>
        public void Copy(MiniTopPersonData input, bool player)
        {
            Name = input.Name;
            Score = input.Score;
            PictureUrl = input.PictureUrl;
            Id = input.Id;
            IsPlayer = player;
            NetworkType = input.NetworkType;
        }

        public override void MakeDummy(int index)
        {
            base.MakeDummy(index);
            if (index < DUMMMY_SCORES.Length)
            {
                Score = DUMMMY_SCORES[index];
            }
            else
            {
                Score = DUMMMY_SCORES[0];
            }
        }
    }
}
