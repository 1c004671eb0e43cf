/*
 * Row types for the Setup, SetupText and Tutorial tables; Tables.Load reads Setup and SetupText
 * from Setup.txt and SetupText.txt.
 */
namespace Veltetor.CSAGA.ConstData
{
    public class Setup : ConstDataObject
    {
        public int n_FUNCTION;
        public int n_MAIN;
        public int n_SUB;
        public int n_EVENT;
        public string s_STRING;
    }

    public class SetupText : ConstDataObject
    {
        public string s_MAIN_TEXT;
        public string s_SUB_TEXT;
        public string s_EVENT_TEXT;
        public string s_FUNCTION_TEXT;
    }

    /// <summary>
    /// Tutorial declares no fields of its own, and no Tables property loads it.
    /// </summary>
    public class Tutorial : ConstDataObject
    {
    }
}
