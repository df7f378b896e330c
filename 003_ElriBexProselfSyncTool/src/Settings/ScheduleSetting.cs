/*
 * Holds one sync schedule entry as a weekday, an hour and a minute, where Week.Allday and an hour
 * of -1 act as wildcards. An entry goes to the settings file as "week:hour:minute" through
 * SaveToString and comes back through the string constructor. Match tests the entry against a
 * given time, CompareTo orders entries with wildcards first, and ToString builds display text from
 * resource messages.
 */
using System;
using ElriBex.Common.Resource;

namespace ElriBex.Proself.SyncTool.Settings
{
	/// <summary>
	/// 同期スケジュールクラス
	/// </summary>
	public class ScheduleSetting : IComparable
	{
		/// <summary>
		/// 曜日
		/// </summary>
		public Week Week
		{
			get
			{
				return week;
			}
			set
			{
				this.week = value;
			}
		}
		/// <summary>
		/// 時間
		/// </summary>
		public int Hour
		{
			get
			{
				return hour;
			}
			set
			{
				this.hour = value;
			}
		}
		/// <summary>
		/// 分
		/// </summary>
		public int Minute
		{
			get
			{
				return minute;
			}
			set
			{
				this.minute = value;
			}
		}
		/// <summary>
		/// 実行されたかどうか
		/// </summary>
		public bool Executed
		{
			get
			{
				return executed;
			}
			set
			{
				this.executed = value;
			}
		}
		
		/// <summary>
		/// These defaults make an entry built without arguments, or from a string that can't be
		/// split into three parts, mean every day and every hour at minute 0.
		/// </summary>
		private Week week = Week.Allday;
		private int hour = -1;
		private int minute = 0;

		private bool executed =false;

		public ScheduleSetting()
		{
			
		}
		/// <summary>
		/// ScheduleSetting コンストラクタ
		/// </summary>
		/// <param name="week">曜日</param>
		/// <param name="hour">時</param>
		/// <param name="minute">分</param>
		public ScheduleSetting(Week week,int hour,int minute)
		{
			this.week = week;
			this.hour = hour;
			this.minute = minute;
		}
		public ScheduleSetting(string s)
		{
			// For "1:9:30" the parts give week value 1, hour 9 and minute 30. A string without
			// exactly three parts keeps the defaults, and a non-numeric part makes int.Parse
			// throw.
			string[] ss = s.Split(':');
			if(ss.Length == 3)
			{
				week = (Week)int.Parse(ss[0]);
				hour = int.Parse(ss[1]);
				minute = int.Parse(ss[2]);
			}
		}
		/// <summary>
		/// 設定ファイル保存用文字列を返す
		/// </summary>
		/// <returns></returns>
		public string SaveToString()
		{
			return ((int)week) + ":" + hour + ":" + minute;
		}
		/// <summary>
		/// 表示用文字列を返す
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			String sweek = null;
			String shour = null;
			String sminute = null;

			// A week value outside the listed cases leaves sweek null, which joins the result as
			// an empty string.
			switch(week)
			{
				case Week.Allday:
					sweek = ResourceMessage.GetMessage(typeof(ScheduleSetting),1);//"毎日" ;
					break;
				case Week.Sunday:
					sweek = ResourceMessage.GetMessage(typeof(ScheduleSetting),2);//"毎週日曜日" ;
					break;
				case Week.Monday:
					sweek = ResourceMessage.GetMessage(typeof(ScheduleSetting),3);//"毎週月曜日" ;
					break;
				case Week.Tuesday:
					sweek = ResourceMessage.GetMessage(typeof(ScheduleSetting),4);//"毎週火曜日" ;
					break;
				case Week.Wednesday:
					sweek = ResourceMessage.GetMessage(typeof(ScheduleSetting),5);//"毎週水曜日" ;
					break;
				case Week.Thursday:
					sweek = ResourceMessage.GetMessage(typeof(ScheduleSetting),6);//"毎週木曜日" ;
					break;
				case Week.Friday:
					sweek = ResourceMessage.GetMessage(typeof(ScheduleSetting),7);//"毎週金曜日" ;
					break;
				case Week.Saturday:
					sweek = ResourceMessage.GetMessage(typeof(ScheduleSetting),8);//"毎週土曜日" ;
					break;
				default:
					break;
			}

			// A negative hour is shown with the every-hour message; any other hour is formatted
			// into resource message 10.
			if(hour < 0)		shour = ResourceMessage.GetMessage(typeof(ScheduleSetting),9);//"毎時";
			else				shour = String.Format(ResourceMessage.GetMessage(typeof(ScheduleSetting),10),hour);

			sminute = String.Format(ResourceMessage.GetMessage(typeof(ScheduleSetting),11),minute);

			return sweek + " " + shour + " " + sminute;
		}
		/// <summary>
		/// 引数にマッチするかどうか
		/// </summary>
		/// <param name="oweek"></param>
		/// <param name="ohour"></param>
		/// <param name="ominute"></param>
		/// <returns></returns>
		public bool Match(Week oweek,int ohour,int ominute)
		{
			//曜日が合致しない
			if(week!=Week.Allday && oweek!=Week.Allday && week!=oweek)
				return false;

			//時が合致しない
			if(hour!=-1 && ohour!=-1 && hour!=ohour)
				return false;

			//分が合致しない
			if(minute!=ominute)
				return false;

			// Reached only when every field matched. A wildcard on either side counts as a match,
			// so (Allday,-1,30) matches (Monday,14,30), but the minute must always be equal.
			return true;
		}
		
		/// <summary>
		/// オブジェクトの比較
		/// 0 : 等しい
		/// 1 : objのほうが大きい
		/// -1: objのほうが小さい
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			// The cast throws InvalidCastException for an argument that isn't a ScheduleSetting.
			// Allday sorts before any weekday and hour -1 before any hour; otherwise the
			// difference of the numeric values decides, so (Monday,9,0) against (Monday,-1,45)
			// returns 1.
			ScheduleSetting set = (ScheduleSetting) obj;

			//曜日で比較
			if(week != set.Week)
			{
				if(week == Week.Allday)
					return -1;
				else if(set.week == Week.Allday)
					return 1;
				else
					return (int) week - (int) set.week;
			}

			//時で比較
			if(hour != set.Hour)
			{
				if(hour == -1)
					return -1;
				else if(set.hour == -1)
					return 1;
				else
					return hour - set.hour;
			}

			//分で比較
			return minute - set.Minute;
		}
	}
}
