namespace eBgyiBA0hFJR58TGBW
{
    // The program's log texts are hidden; each stands as its number in brackets.
    internal class e2tAhyTcku3hNRuMBs
    {
        internal static string eWlVBgAs3(int n)
        {
            return "[" + n + "]";
        }
    }
}
