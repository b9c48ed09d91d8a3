/*
 * One rank weight row whose id, position and weight all travel as strings.
 */
namespace ZalmeTra.App.ViewModels
{

    public class RankWeightVm

    {

        public string Id { get; set; }

        public string Position { get; set; }

        public string Weight { get; set; }

    }
}
