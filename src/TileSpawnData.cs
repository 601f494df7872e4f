/*
 * Serializable record of which tile type and color to spawn.
 */
using System;

/// <summary>
///  生成方块的数据
/// </summary>
[Serializable]
public class TileSpawnData
{

		#region public member

		//要生成的方块类型
		[TileType]
		public int toSpawnType;

		//要生成的方块颜色
		[Colors]
		public int toSpawnColor = 1;

		#endregion

		/// <summary>
		/// The empty constructor leaves the type at 0 and the color at 1.
		/// </summary>
		public TileSpawnData ()
		{
		}

}
