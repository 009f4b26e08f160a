namespace Vellerel
{
    public class UserTransaction
    {
        public int id;
        public float amount;
        public int leaderboard_id;
    }
}
