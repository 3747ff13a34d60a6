/*
 * Effect identifiers grouped by numeric band: 1 and 2 for student stats, 101 to 115 for TeachTime,
 * the 200s for StudyTime, the 300s for SkillTime, and 10000 plus a band for the R members.
 */
namespace HeadMaster.Conf
{
    public enum EffectType
    {
        StudentPress = 1,
        StudentQualt = 2,
        /// <summary>
        /// TeachTime starts at 101 with no member at 100, while StudyTime and SkillTime start at an
        /// index-zero member, so casting 100 to EffectType gives an undefined value.
        /// </summary>
        TeachTime1 = 101,
        TeachTime2 = 102,
        TeachTime3 = 103,
        TeachTime4 = 104,
        TeachTime5 = 105,
        TeachTime6 = 106,
        TeachTime7 = 107,
        TeachTime8 = 108,
        TeachTime9 = 109,
        TeachTime10 = 110,
        TeachTime11 = 111,
        TeachTime12 = 112,
        TeachTime13 = 113,
        TeachTime14 = 114,
        TeachTime15 = 115,
        StudyTime0 = 200,
        StudyTime1 = 201,
        StudyTime2 = 202,
        StudyTime3 = 203,
        StudyTime4 = 204,
        StudyTime5 = 205,
        StudyTime6 = 206,
        StudyTime7 = 207,
        StudyTime8 = 208,
        StudyTime9 = 209,
        /// <summary>
        /// Each indexed run is contiguous, so (EffectType)(300 + 5) is SkillTime5 and
        /// (EffectType)(200 + 9) is StudyTime9.
        /// </summary>
        SkillTime0 = 300,
        SkillTime1 = 301,
        SkillTime2 = 302,
        SkillTime3 = 303,
        SkillTime4 = 304,
        SkillTime5 = 305,
        SkillTime6 = 306,
        SkillTime7 = 307,
        SkillTime8 = 308,
        SkillTime9 = 309,
        SkillTime10 = 310,
        SkillTime11 = 311,
        SkillTime12 = 312,
        SkillTime13 = 313,
        SkillTime14 = 314,
        SkillTime15 = 315,
        /// <summary>
        /// R members sit exactly 10000 above a base band value: StudentPressR 10001 is 10000 above
        /// StudentPress 1, and SkillGrow15R 10315 is 10000 above SkillTime15 315.
        /// </summary>
        StudentPressR = 10001,
        TeachGrow0R = 10100,
        StudyGrow0R = 10200,
        StudyGrow1R = 10201,
        StudyGrow2R = 10202,
        StudyGrow3R = 10203,
        StudyGrow4R = 10204,
        StudyGrow5R = 10205,
        StudyGrow6R = 10206,
        StudyGrow7R = 10207,
        StudyGrow8R = 10208,
        StudyGrow9R = 10209,
        SkillGrow0R = 10300,
        SkillGrow1R = 10301,
        SkillGrow2R = 10302,
        SkillGrow3R = 10303,
        SkillGrow4R = 10304,
        SkillGrow5R = 10305,
        SkillGrow6R = 10306,
        SkillGrow7R = 10307,
        SkillGrow8R = 10308,
        SkillGrow9R = 10309,
        SkillGrow10R = 10310,
        SkillGrow11R = 10311,
        SkillGrow12R = 10312,
        SkillGrow13R = 10313,
        SkillGrow14R = 10314,
        SkillGrow15R = 10315,
    }
}
