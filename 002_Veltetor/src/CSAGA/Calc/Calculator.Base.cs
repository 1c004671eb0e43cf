/*
 * Holds the shared table accessor for every calculator and builds their lookup caches in one
 * Initialize call.
 */
using Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Calc
{
    public abstract class Calculator
    {
        protected Calculator()
        {
        }

        protected static Tables Tables
        {
            get
            {
                return Tables.Instance;
            }
        }

        public static void Initialize()
        {
            // Drop runs before Quest because Quest.Setup reads its drop pools through Drop.Get.
            Drop.Setup();
            CardEvent.Setup();
            Quest.Setup();
            Trophy.Setup();
            Daily.Setup();
            CoMission.Setup();
            Faith.Setup();
            Skill.Setup();
        }
    }
}
