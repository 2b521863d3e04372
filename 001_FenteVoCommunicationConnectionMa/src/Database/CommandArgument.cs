/*
 * Plain data record tying a command and argument number to a name, comment and condition group.
 */
namespace FenteVo.Communication.ConnectionManager.Database
{
    public class CommandArgument
    {
        public int Command { get; set; }
        public int Argument { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public ConditionGroup ConditionGroup { get; set; }
    }
}
