// 年级: 与 HeadMaster.Data.GradeType 是同一个枚举, Junior1 为入学年级(0), High3 为毕业年级(3)
global using StudentGrades = HeadMaster.Data.GradeType;
