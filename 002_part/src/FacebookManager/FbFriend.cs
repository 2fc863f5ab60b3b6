namespace FacebookManager
{
    /// <summary>
    /// A Facebook user: a friend of the player, or the player.
    /// </summary>
    public class FbFriend
    {
        public FbFriend(string name, string id, string pictureUrl)
        {
            Name = name;
            Id = id;
            PictureUrl = pictureUrl;
        }

        public string Name { get; private set; }

        public string Id { get; private set; }

        public string PictureUrl { get; private set; }
    }
}
