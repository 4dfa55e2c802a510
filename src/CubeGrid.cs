/*
 * Maps between integer grid cells and world positions for a box of cubes centred on BasePosition,
 * and fills that box from LevelManager data. Cell indices are measured from the centre of the
 * first cell. Y counts downward from the top layer, while X and Z count upward. DrawGrid resizes
 * the grid from the level manager, then places one object per non-empty cell.
 */
using UnityEngine;



public class CubeGrid : MonoBehaviour {  
		public int gridSizeX = 1;
		public int gridSizeY = 1;
		public int gridSizeZ = 1;
		
		public GameObject levelManager;
		public GameObject cubePrefab;
		public GameObject cubeGridCenter;
		public Vector3 cubeSize;

		public Transform BasePosition;

		private LevelManager lvlMgr;
		GameObject go;
		private Vector3 targetPos;
		private Vector3 startPos;
		
		/// <summary>
		/// lvlMgr is resolved here, so DrawGrid must not run before Awake.
		/// </summary>
		void Awake(){
				lvlMgr = levelManager.GetComponent<LevelManager>();

		}
		
		public void GetPositionCoordinates(Vector3 pos, out int x, out int y, out int z){
				// The offset is taken from the first cell's centre and then truncated toward zero.
				// With gridSizeX 4, cubeSize.x 1 and base x 0, the first centre is -1.5, so pos.x
				// 0.5 gives (0.5 + 1.5) / 1 = 2.
				x = (int) ((pos.x - (BasePosition.position.x - gridSizeX * cubeSize.x/2 + cubeSize.x/2))/ cubeSize.x);
				y = (int) ((BasePosition.position.y + gridSizeY * cubeSize.y/2 - cubeSize.y/2 - pos.y)/ cubeSize.y);
				z = (int) ((pos.z - (BasePosition.position.z - gridSizeZ * cubeSize.z/2 + cubeSize.z/2))/ cubeSize.z);
		}
		
		public int GetX(Vector3 pos){
				float val = pos.x - (BasePosition.position.x - gridSizeX * cubeSize.x/2 + cubeSize.x/2);
				return (int)(val / cubeSize.x);
		}
		
		public int GetY(Vector3 pos){
				float val = (BasePosition.position.y + gridSizeY * cubeSize.y/2 - cubeSize.y/2 - pos.y);
				return (int)(val / cubeSize.y);
		}
		
		public int GetZ(Vector3 pos){
				float val = (pos.z - (BasePosition.position.z - gridSizeZ * cubeSize.z/2 + cubeSize.z/2));
				return (int)(val / cubeSize.z);
		}
		
		/// <summary>
		/// This is the inverse of GetX, GetY and GetZ at cell centres.
		/// </summary>
		public Vector3 GetPosition(int x, int y, int z){
				return new Vector3(
				BasePosition.position.x - gridSizeX * cubeSize.x/2 + cubeSize.x/2 + x * cubeSize.x,
				BasePosition.position.y + gridSizeY * cubeSize.y/2 - cubeSize.y/2 - y * cubeSize.y,
				BasePosition.position.z - gridSizeZ * cubeSize.z/2 + cubeSize.z/2 + z * cubeSize.z
				);
		}
		
		public void DrawGrid() {
				if(BasePosition == null){
						Debug.LogWarning("BasePosition is null");
						return;
				}

				// Grid sizes are overwritten from the level, which changes the results of the
				// coordinate methods afterwards.
				gridSizeY = lvlMgr.rowCount;
				gridSizeX = lvlMgr.colCount;
				gridSizeZ = lvlMgr.depthCount;

				startPos.x = BasePosition.position.x - gridSizeX * cubeSize.x/2 + cubeSize.x/2;
				startPos.y = BasePosition.position.y + gridSizeY * cubeSize.y/2 - cubeSize.y/2;
				startPos.z = BasePosition.position.z - gridSizeZ * cubeSize.z/2 + cubeSize.z/2;

				for(int y = 0; y < gridSizeY; y++) {
						for(int x = 0; x < gridSizeX; x++) {
								for(int z = 0; z < gridSizeZ; z++) {
										// Level data is flat and layer-major. With colCount 3 and
										// depthCount 2, the cell at y 1, x 2, z 1 is index 1*6 +
										// 2*2 + 1 = 11.
										int blockId = lvlMgr.levelData[(y * (lvlMgr.colCount * lvlMgr.depthCount))+ (x * lvlMgr.depthCount) + z];

										// Ids of zero or below leave the cell empty. Ids of 100
										// and up request that exact item, and lower positive ids
										// get a random one.
										if(blockId <= 0) continue;
										
										if(blockId >= 100) {
												go = lvlMgr.GetItem(blockId);
										}else{
												go = lvlMgr.GetRandomItem(true, x, y, z);
										}

										if(go != null) {
													// lastId is read after GetItem or GetRandomItem,
													// which makes the recorded id depend on that call
													// order.
													lvlMgr.SetItem(lvlMgr.lastId, x, y, z);

													go.transform.position = new Vector3((startPos.x + x * cubeSize.x), startPos.y - y * cubeSize.y, startPos.z + z * cubeSize.z);
													go.SetActive(true);
										} else {
												Debug.LogWarning("CubeGrid no gameobject!");
										}
								}
						}
				}
		}
}
