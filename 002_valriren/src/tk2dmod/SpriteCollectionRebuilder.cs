/*
 * Describes sprites and sprite collections for moving sprites between collections: each SpriteInfo
 * keeps its current and target collection and ID, and each SpriteCollectionInfo lists its sprites.
 * SpriteCollectionRebuilderProfile is a Unity component that holds the same data as flat lists of
 * paths, IDs and flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tk2dmod
{
	public class SpriteInfo{
		public string assetPath; //（データベース上の）アセットファイルへのパス（重複しない）
		/// <summary>
		/// With targetSpriteCollectionInfo below, this gives the sprite's place before and after a
		/// move.
		/// </summary>
		public SpriteCollectionInfo currentSpriteCollectionInfo;

		public SpriteCollectionInfo targetSpriteCollectionInfo; //移動先

		public int targetSpriteID;//移動先でのID
		public int currentSpriteID; //現在状況でのID
		public bool referenced = false; //このステップで既に移動された
	}


	public class SpriteCollectionInfo{
		public string assetPath; //（データベース上の）アセットファイルへのパス（重複しない）
		public string name; //名前は重複しない

		/// <summary>
		/// このアセットファイルが含んでいるスプライト
		/// </summary>
		public List<SpriteInfo> spriteInfoList = new List<SpriteInfo>();
	}


	/// <summary>
	/// スプライトを再配置するための記録（汎用記録フォーマット）。
	/// </summary>
	public class SpriteCollectionRebuilderProfile : MonoBehaviour{
		
		public string outputPath; //スプライトの出力先
		public string spritePath; //スプライトの集配元
		public int groupDepth = 0; //階層
		public string[] ignoredSpritePaths;

		/// <summary>
		/// Neither info class is marked Serializable, so these fields keep their data as plain
		/// lists that Unity can save on the component.
		/// </summary>
		public List<string> SpriteInfo_assetPaths = new List<string>(0);
		public List<int> targetSpriteIDs = new List<int>(0);
		public List<int> currentSpriteIDs = new List<int>(0);
		public List<bool> referenceds = new List<bool>(0);

		//デシリアライズで型をつくるとき用
		public List<string> allExistingSpriteCollectionInfo_assetPaths = new List<string>(0);
		public List<string> allExistingSpriteCollectionInfo_names = new List<string>(0);
		public List<string> allExistingSpriteCollectionInfo_spriteInfo_assetPaths = new List<string>(0);
		public List<string> allTargetSpriteCollectionInfo_assetPaths = new List<string>(0);
		public List<string> allTargetSpriteCollectionInfo_names = new List<string>(0);
		public List<string> allTargetSpriteCollectionInfo_spriteInfo_assetPaths = new List<string>(0);
	}
}
