/*
 * Describes one save slot by an identifier, a year, month and day, and a name, and converts it to
 * and from a JSON object with MiniJson.
 */
using System.Collections;

// 存档数据类
public class SaveItem
{
	// 存档标识
	private int _ident;
	public int Ident
	{
		get { return _ident; }
		set
		{
			if (value == _ident) return;
			
			_ident = value;
		}
	}
	
	// 年
	private int _year;
	public int Year
	{
		get { return _year; }
		set
		{
			if (value == _year) return;
			_year = value;
		}
	}
	
	// 月
	private int _month;
	public int Month
	{
		get { return _month; }
		set
		{
			if (value == _month) return;
			
			_month = value;
		}
	}
	
	// 日
	private int _day;
	public int Day
	{
		get { return _day; }
		set
		{
			if (value == _day) return;
			
			_day = value;
		}
	}
	
	// 名称
	private string _name;
	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	// 构造函数
	public SaveItem(int ident, int year, int month, int day, string name)
	{
		_ident = ident;
		_year = year;
		_month = month;
		_day = day;
		_name = name;
	}

	// 字符串化
	public override string ToString()
	{
		return MiniJson.jsonEncode(new Hashtable
		{
			["ident"] = _ident,
			["year"] = _year,
			["month"] = _month,
			["day"] = _day,
			["name"] = _name
		});
	}

	public static SaveItem Parse(string json)
	{
		Hashtable table = MiniJson.jsonDecode(json) as Hashtable;
		// Input that does not decode to a JSON object yields null; a missing key makes ToString
		// fail on the null Hashtable value, and int.Parse throws on non-integer text.
		if (table == null) return null;

		int ident = int.Parse(table["ident"].ToString());
		int year = int.Parse(table["year"].ToString());
		int month = int.Parse(table["month"].ToString());
		int day = int.Parse(table["day"].ToString());
		string name = table["name"].ToString();
		
		return new SaveItem(ident, year, month, day, name);
	}
}
