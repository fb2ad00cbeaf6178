/*
 * Tests whether a ModeType lies in the level or theme range and lists the members of the level,
 * theme and hard ranges. Each range is an inclusive span of numeric enum values, with its ends
 * taken from ModeType or Constants.
 */
using System.Collections.Generic;

namespace Qualetro
{
	public class EnumUtil
	{
		public static bool IsLevel(ModeType _stageType)
		{
			return ModeType.beginner <= _stageType && _stageType <= ModeType.ultimate;
		}

		public static bool IsTheme(ModeType _stageType)
		{
			return ModeType.paris <= _stageType && _stageType <= Constants.THEME_MODE_END;
		}

		/// <summary>
		/// Joins levels, then themes, then hard modes without removing duplicates, so overlapping
		/// ranges would repeat entries.
		/// </summary>
		public static List<ModeType> GetAllStageType()
		{
			var list = new List<ModeType>();
			list.AddRange(GetAllLevelType());
			list.AddRange(GetAllThemeType());
			list.AddRange(GetAllHardType());
			return list;
		}

		public static List<ModeType> GetAllLevelType() {
			List<ModeType> list = new List<ModeType>();
			for (int i = (int)ModeType.beginner; i <= (int)ModeType.ultimate; i++) {
				list.Add((ModeType)i);
			}
			return list;
		}

		public static List<ModeType> GetAllThemeType() {
			List<ModeType> list = new List<ModeType>();
			for (int i = (int)ModeType.paris; i <= (int)Constants.THEME_MODE_END; i++) {
				list.Add((ModeType)i);
			}
			return list;
		}

		public static List<ModeType> GetAllHardType() {
			List<ModeType> list = new List<ModeType>();
			for (int i = (int)ModeType.hard_001; i <= (int)Constants.HARD_MODE_END; i++) {
				list.Add((ModeType)i);
			}
			return list;
		}

		public static int[] ConvertToNumberArray(List<ModeType> _modeList) {
			List<int> list = new List<int>();
			for (int i = 0; i < _modeList.Count; i++) {
				list.Add((int)_modeList[i]);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Equals (int)ultimate minus (int)beginner plus one, found by building the whole list.
		/// </summary>
		public static int GetLevelCount() {
			return GetAllLevelType().Count;
		}
	}
}
