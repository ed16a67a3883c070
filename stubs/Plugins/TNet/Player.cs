// Stand-in for TNet's TNet.Player: a connected player's id and name.
namespace TNet
{
    public class Player
    {
        public int id;
        public string name;

        public Player(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
