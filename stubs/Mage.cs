// Stand-in for the Mage backend's user model (a sign-in service, not served by any registry):
// only the member the game reads.
namespace Mage.Models.Users
{
    public class User
    {
        public string fullname;
    }
}
