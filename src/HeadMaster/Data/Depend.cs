/*
 * Integer enums for grade, prestige, money and value categories.
 */
namespace HeadMaster.Data
{
    public enum GradeType
    {
        Grade0 = 0,
        Grade1 = 1,
        Grade2 = 2,
        Grade3 = 3,
        /// <summary>
        /// Junior1 and High3 are aliases for Grade0 and Grade3, so ToString on 0 or 3 may print
        /// either name.
        /// </summary>
        Junior1 = Grade0, High3 = Grade3,
    }
    
    public enum PrestigeType
    {
        Teacher = 1,
        Hightest = 2,
        Hardware = 3,
        Contest = 4,
        Notable = 5,
        Repute = 6,
    }
    
    public enum MoneyType
    {
        Type1 = 1,
        Type2 = 2,
        Type101 = 101,
        Type102 = 102,
        Type201 = 201,
        Type202 = 202,
    }
    
    /// <summary>
    /// Inside HeadMaster.Data, this name hides System.ValueType.
    /// </summary>
    public enum ValueType
    {
        Money = 1,
        Repute = 2,
        StudentFeel = 3,
        TeacherFeel = 4,
        OrganizeFeel = 5,
        StudentPress = 11,
        StudentQualt = 12,
        StudentEmotn = 13,
        StudentStudy = 14,
    }
}
