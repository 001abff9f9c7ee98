/*
 * Contract for a console command: show help, or run with arguments and a base command, returning a
 * bool.
 */
namespace SelneRa
{
    public interface IConsole
    {
        void OnHelp();
        bool OnExecute(string[] args, string baseCommand);
    }
}
