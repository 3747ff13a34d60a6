/*
 * Holds each grade's weekly timetable as a map from subject to periods. From it, the class works
 * out the teaching capacity each subject needs and the effect bonus a grade gets from its lessons.
 * CourseExpect combines the timetable with the grade counts from StudentInfo and the subject's
 * stu_ratio. GetEffect weights each subject's per-period effect by its periods. A missing grade or
 * subject reads as 0 periods.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Data
{
	// 课程信息：年级 -> 科目 -> 每周课时
	public class CourseInfo : CommonInfo
	{
		private Dictionary<int, Dictionary<int, int>> _course_dict;

		public CourseInfo(SchoolInfo school) : base(school)
		{
			_course_dict = new Dictionary<int, Dictionary<int, int>>();
		}

		// 设置课程（复制，调用方会继续使用自己的字典）
		public void SetCourse(int grade, Dictionary<int, int> courses)
		{
			_course_dict[grade] = new Dictionary<int, int>(courses);
		}

		public int GetCourse(int grade, int subject)
		{
			if (!_course_dict.ContainsKey(grade) || !_course_dict[grade].ContainsKey(subject))
				return 0;
			return _course_dict[grade][subject];
		}

		public bool HasExist(int grade)
		{
			return _course_dict.ContainsKey(grade);
		}

		// 是否有年级在上这门课
		public bool HasCourse(int subject)
		{
			foreach (int grade in _course_dict.Keys)
				if (GetCourse(grade, subject) > 0)
					return true;
			return false;
		}

		/// <summary>
		/// Teaching capacity the timetable needs for a subject, in the unit of
		/// TeacherInfo.SubjectTeachCount: students of every grade taking it times stu_ratio. -1
		/// (unknown) before any timetable exists.
		/// </summary>
		public int CourseExpect(int subject)
		{
			if (_course_dict.Count == 0)
				return -1;
			int count = 0;
			foreach (int grade in _course_dict.Keys)
				if (GetCourse(grade, subject) > 0)
					count += _school_info.StudentInfo.GradeCount(grade, false);
			// For example, if grades 1 and 2 take the subject with 40 and 35 students and
			// stu_ratio is 2, the result is (40 + 35) × 2 = 150. A grade with 0 periods of the
			// subject is skipped.
			return count * ConfManager.Instance.TeachSubjects[subject].stu_ratio;
		}

		// 课程的效果：课时 × 科目每课时效果
		public float GetEffect(int grade, int id)
		{
			float effect = 0;
			if (_course_dict.ContainsKey(grade))
				foreach (var val in _course_dict[grade])
					effect += val.Value * ConfManager.Instance.TeachSubjects[val.Key].GetEffect(id);
			return effect;
		}

		public override void Init()
		{
			_course_dict.Clear();
		}

		public override void Init(Hashtable table)
		{
			Init();
			if (table == null || !table.ContainsKey("course"))
				return;
			foreach (DictionaryEntry val in table["course"] as Hashtable)
				_course_dict[int.Parse(val.Key.ToString())] = HashCodeTool.Decode(val.Value as Hashtable);
		}

		public override Hashtable Pack()
		{
			Hashtable course = new Hashtable();
			foreach (var val in _course_dict)
				course[val.Key.ToString()] = HashCodeTool.Encode(val.Value);
			Hashtable table = new Hashtable();
			table["course"] = course;
			return table;
		}
	}
}
