/*
 * Plain holder of three strings, one each for body, head and legs.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class Bodyparts
    {
        public string Body;
        public string Head;
        public string Legs;
    }
}
