/*
 * Hold markers use negative values, while activity types count up from zero.
 */
namespace HeadMaster.Data
{
    public enum ActivityHold
    {
        Hold = -2,
        NHold = -1,
    }

	public enum ActivityType
	{
		SchoolAt = 0,
		StudentAt = 1,
		TeacherAt = 2,
		HolidayAt = 3,
	}
}
