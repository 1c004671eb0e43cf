/*
 * The player's standing in each ranking event, and the players met in ranking lists.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Data
{
    /// <summary>
    /// Holds the player's standing per ranking event, keyed by event ID, and a lookup of players by
    /// public ID; only the standings go through serialization.
    /// </summary>
    public class RankingInfo : SerializableObject
    {
        /// <summary>
        /// Keyed by event ID; this is the only field Serialize writes and DeSerialize replaces.
        /// </summary>
        internal Dictionary<int, Ranking> List = new Dictionary<int, Ranking>();
        /// <summary>
        /// Keyed by public ID. Serialize never writes it and DeSerialize leaves it as it is, so it
        /// keeps whatever entries it held before a load.
        /// </summary>
        internal Dictionary<string, SocialPlayer> Players = new Dictionary<string, SocialPlayer>();

        /// <summary>
        /// The standing in that event; null when the player has none.
        /// </summary>
        public Ranking this[int eventId]
        {
            // The lookup is read-only; standings change only when DeSerialize replaces the whole
            // dictionary.
            get { return List.SafeGetValueNullable(eventId); }
        }

        /// <summary>
        /// Looks a player up by public ID in Players, which serialization does not fill.
        /// </summary>
        public SocialPlayer GetPlayer(string publicId)
        {
            return Players.SafeGetValueNullable(publicId);
        }

        protected override void Serialize(IOutput output)
        {
            output.Write(List);
        }

        protected override void DeSerialize(IInput input)
        {
            // Replaces the dictionary rather than merging, so events missing from the input
            // disappear.
            List = input.ReadInt32Dictionary<Ranking>();
        }
    }

    /// <summary>
    /// The player's standing in one event: how many take part, the points held, the rank reached
    /// and a Next value, all read and written as four ints.
    /// </summary>
    public class Ranking : ISerializable
    {
        public int PlayerCount;
        public int Point;
        public int Rank;
        public int Next;

        /// <summary>
        /// The four fields are written in a fixed order that DeSerialize reads back the same way;
        /// reordering either side shifts every later value.
        /// </summary>
        public void Serialize(IOutput output)
        {
            output.Write(PlayerCount);
            output.Write(Point);
            output.Write(Rank);
            output.Write(Next);
        }

        public void DeSerialize(IInput input)
        {
            PlayerCount = input.ReadInt32();
            Point = input.ReadInt32();
            Rank = input.ReadInt32();
            Next = input.ReadInt32();
        }
    }

    /// <summary>
    /// One row of a ranking list: who (public ID), which card they show, their points and their
    /// place.
    /// </summary>
    public class RankingPlayer : ISerializable
    {
        public string PublicID = string.Empty;
        public int CardID;
        public int Point;
        public int Ranking;

        public void Serialize(IOutput output)
        {
            // Same order as DeSerialize: ID string, card, points, place.
            output.Write(PublicID);
            output.Write(CardID);
            output.Write(Point);
            output.Write(Ranking);
        }

        public void DeSerialize(IInput input)
        {
            PublicID = input.ReadString();
            CardID = input.ReadInt32();
            Point = input.ReadInt32();
            Ranking = input.ReadInt32();
        }
    }

    /// <summary>
    /// Public ID and display name of another player, as a pair of strings.
    /// </summary>
    public class SocialPlayer : ISerializable
    {
        public string PublicID = string.Empty;
        public string Name = string.Empty;

        public void Serialize(IOutput output)
        {
            output.Write(PublicID);
            output.Write(Name);
        }

        public void DeSerialize(IInput input)
        {
            PublicID = input.ReadString();
            Name = input.ReadString();
        }
    }
}
