/*
 * Keeps a three-dimensional match-three board as a flat integer array, loads it from level XML and
 * drives the swap, match, drop and refill cycle on it. innerLoadLevel fills levelData, the item
 * pools and the target tables. ActivatePossibleMoves trial-swaps a picked cell with each neighbour
 * to show legal moves, and SwapObjects commits a swap both in the scene and in levelData.
 * CheckFinishedMove marks runs of three or more as Empty and scores them, then UpdateGrid drops
 * stones into Empty cells and spawns new ones. Jewel objects are found by a physics overlap at
 * grid positions, so levelData and the jewel positions must stay in step.
 */
using UnityEngine;
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Expects a CubeGrid on the same GameObject and a child named Jewels carrying a JewelObjects
/// component; both are fetched in Awake.
/// </summary>
public class LevelManager : MonoBehaviour {

    /// <summary>
    /// None fills every cell when a level is cleared. Empty marks a cell whose stone was matched
    /// and must be refilled by UpdateGrid.
    /// </summary>
    public enum ItemId
    {
        None = 0,
        Empty = 1,
        High = 2
    }

	/// <summary>
	/// Must carry a LevelLoader, whose levelXML assets and GetXmlInteger are what innerLoadLevel
	/// reads the level from.
	/// </summary>
	public GameObject goLevelLoader;

    // Leveli XML Ersztse
    public TextAsset[] levelXML;

    // Az világ szélessége, mélysége és magassága
    public int rowCount;
    /// <summary>
    /// Together with rowCount these give the board extent along y (rows), x (columns) and z
    /// (depth). Cell (x, y, z) lives at levelData[y * (colCount * depthCount) + x * depthCount +
    /// z]; with colCount 5 and depthCount 4, cell (2, 1, 3) is at 20 + 8 + 3 = 31.
    /// </summary>
    public int colCount;
    public int depthCount;

    // Léptétek száma
    public int moves;

    // Kristály célok száma
    private int targetsCount;

    // Az ekőforduló kőpárokat mozgatha, és itt tároljuk a pooljait
    public GameObject[] goItemsPool;

    // A pályán tárolt kövek száma
    public int[] levelData;

    // Véletlen kőszám, az aktuális szintenként más
    private int itemsCount;

    // Prefab után kutatás segítő változóje
    private int randNum;
    private ObjectPooler[] itemsPool;

    // Az uutolsó kő amivel dolgoztunk
    public int lastId;

    // Rács manager
    private CubeGrid srCubeGrid;

    // Elmozdítható-e a kő?
    public bool canGoUp;
    /// <summary>
    /// Set by ActivatePossibleMoves for each neighbour whose swap would complete a run of three,
    /// and cleared together by ClearCanGo. Up means y - 1 and Backward means z - 1.
    /// </summary>
    public bool canGoDown;
    public bool canGoRight;
    public bool canGoLeft;
    public bool canGoForward;
    public bool canGoBackward;

    // Lehetséges lépések obejctpool-ja
    public GameObject goPossibleMoves;
    /// <summary>
    /// Pool of hint boxes placed by ActivatePossibleMoveBox and hidden all at once by ClearCanGo.
    /// </summary>
    private ObjectPooler opPossibleMoves;
    // Maszk a kövek kereséséhez
    public LayerMask lmJewelery;

    // Érintett kövek tárolása memóriába
    private GameObject[] goFinished;
    /// <summary>
    /// Parallel to goFinished: slot i holds the flat levelData index of the object in goFinished[i]
    /// for the run currently traced by CheckItemHitFinished.
    /// </summary>
    private int[] goFinishedIndex;
    
    // Siker hanghatások
    public AudioClip[] acSuccess;
    public AudioClip acSuccessBase;
    /// <summary>
    /// Played at the spawn point of each new jewel in CreateNewItem.
    /// </summary>
    public AudioClip acAwake;

    /// <summary>
    /// Success particles appear at each matched jewel in CheckFinishedMove; awake particles appear
    /// at each spawn point in CreateNewItem.
    /// </summary>
    public GameObject goSuccessParticlePool;
    private ObjectPooler opSuccessParticlePool;

    public GameObject goAwakeParticlePool;
    private ObjectPooler opAwakeParticlePool;

    // Dictionarry ahol tároljuk a kicserélt köveket mozgatás céljából
    private Dictionary<int, GameObject> finishedDictionary;
    /// <summary>
    /// Every jewel moved or created by the last UpdateGrid pass; AllItemsInIdle polls this list to
    /// know when the drop has settled.
    /// </summary>
    private List<Jewel> finishedJewelList;
    /// <summary>
    /// Filled by SwapObjects with the two jewels found at the swapped cells; they keep these values
    /// until the next successful lookup.
    /// </summary>
    public Jewel swapJewel1;
    public Jewel swapJewel2;

    // Háttérinformációkhoz
    public Transform trChest;

    // Debug helyzetbox
    public GameObject goDebugPool;

    /// <summary>
    /// Scratch reference reused by UpdateGrid and CreateNewItem.
    /// </summary>
    private Jewel tmpJewel;

    // Háttér animáció
    private Animator animChest;

    // Aktuális kristályokhoz objectpool
    private Dictionary<int, ObjectPooler> itemsPoolDictionary;

    // Kristály lista hozzáféréshez
    private List<int> itemsList;

    // Target ID,Targethez szükséges mennyiség dictionarry
    public Dictionary<int, int> targetsDictionary;

    // Target ID,gyűjtött mennyiség
    public Dictionary<int, int> targetsCountDictionary;

    // TargetID,posició
    private Dictionary<int, Vector3> targetsPosDictionary;

    // Pontozás obejctpool-ja
    public GameObject goScorePool;

    /// <summary>
    /// Score earned by matches since the last GetCollectedScore call, which hands it out and resets
    /// it.
    /// </summary>
    private int collectedScore;
    
    // Csillagokhoz szükséges pontszám
    private int oneStar;
    /// <summary>
    /// Star thresholds are read from the level XML; GetStarsCount compares a score against each one
    /// separately.
    /// </summary>
    private int twoStar;
    private int threeStar;

    // Jelenlegi szint
    private int currentLevel;

    /// <summary>
    /// Source of jewel prefabs by id: its Items table validates ids from the XML and provides the
    /// prefab each pool is filled with.
    /// </summary>
    private JewelObjects jewels;

    /// <summary>
    /// Caches components and allocates the fixed buffers. levelData gets 1000 cells, enough for a
    /// 10 by 10 by 10 board. ClearCanGo uses opPossibleMoves, so it must stay after that lookup.
    /// </summary>
    private void Awake()
    {
        jewels = transform.FindChild("Jewels").GetComponent<JewelObjects>();
        collectedScore = 0;

        itemsPoolDictionary = new Dictionary<int, ObjectPooler>();
        itemsList = new List<int>();
        targetsDictionary = new Dictionary<int, int>();
        targetsCountDictionary = new Dictionary<int, int>();
        targetsPosDictionary = new Dictionary<int, Vector3>();

        // A shitbox animációja
        animChest = trChest.parent.GetComponent<Animator>();

        // A talált kristálypárok memóriview-ja
        finishedDictionary = new Dictionary<int, GameObject>();
        finishedJewelList = new List<Jewel>();

        // A kristálycsípárok megkereséséhez rendelt memória, amit a legcélszerűbb maximális nagyságra rendenünk
        int maxSize = Mathf.Max(10, 10, 10);
        // Mathf.Max of three 10s yields 10, so one traced run, origin included, has 10 slots.
        goFinished = new GameObject[maxSize];
        goFinishedIndex = new int[maxSize];

        // A lehúzható kristálypárokhoz szükséges Object Pooler
        opPossibleMoves = goPossibleMoves.GetComponent<ObjectPooler>();

        // A sikeres kristályértékeléshez szükséges Object Pooler-ek
        opSuccessParticlePool = goSuccessParticlePool.GetComponent<ObjectPooler>();
        opAwakeParticlePool = goAwakeParticlePool.GetComponent<ObjectPooler>();

        // Tiltsuk meg a kristályok mozgatását
        ClearCanGo();

        // Rácsmanager a kristályok pozcióinak helyességéhez
        srCubeGrid = this.GetComponent<CubeGrid>();

        // A pályán található kristályok
        levelData = new int[1000];

        // Az aktuális kristályhoz szükséges Object Pooler meghatározása
        itemsPool = new ObjectPooler[goItemsPool.Length];
        // itemsPool mirrors goItemsPool index for index; a pool object without an ObjectPooler
        // leaves a null entry.
        for (int i = 0; i < goItemsPool.Length; i++)
        {
            itemsPool[i] = goItemsPool[i].GetComponent<ObjectPooler>();
        }
        
    }

    /*
     * 
     * Az objectpoolhoz tartozó adatokat megsemmisítjük
     * 
     */
    private void OnDestroy()
    {
        // Each collection is checked for null before use, and the pools are cleared before the
        // dictionary that references them is emptied.
        if (itemsPoolDictionary != null)
        {
            foreach (KeyValuePair<int, ObjectPooler> o in itemsPoolDictionary)
            {
                o.Value.ClearPool();
            }
            itemsPoolDictionary.Clear();
        }

        if (itemsList != null)
        {
            itemsList.Clear();
        }

        if (targetsDictionary != null)
        {
            targetsDictionary.Clear();
        }

        if (targetsCountDictionary != null)
        {
            targetsCountDictionary.Clear();
        }

        if (targetsPosDictionary != null)
        {
            targetsPosDictionary.Clear();
        }
    }

    /// <summary>
    /// Records the level number that CheckFinishedMove later uses for score lookups and resets the
    /// pending score. The grid is drawn only when innerLoadLevel accepted the whole XML.
    /// </summary>
    public void LoadLevel(int lvl)
    {
        currentLevel = lvl;
        collectedScore = 0;
        if (innerLoadLevel(lvl))
        {
            // Ha sikerült betölteni, akkor rajzoljuk meg a rácsot is
            srCubeGrid.DrawGrid();
        }
        else
        {
            Debug.LogWarning("LoadLevel failed!");
        }
    }

    // Ha valamelyik mozgatható oldallal "lefele" mozgatható akkor engedélyezzük a lépést
    public bool CanMove()
    {
        // True when the last ActivatePossibleMoves call found at least one neighbour that would
        // produce a run.
        return (canGoUp || canGoDown || canGoLeft || canGoRight || canGoForward || canGoBackward);
    }

    /// <summary>
    /// Records id in lastId before taking an object from that id's pool; an id not loaded by
    /// innerLoadLevel makes the dictionary lookup throw KeyNotFoundException.
    /// </summary>
    public GameObject GetItem(int id)
    {
        lastId = id;
        return itemsPoolDictionary[id].GetPooledObject();
    }

    /// <summary>
    /// Picks a uniform random index into itemsList. With checkHit set it keeps redrawing while
    /// CheckItemHit says the id would complete a line of three at (x, y, z) with its current
    /// neighbours. The chosen id is left in lastId for callers such as CreateNewItem.
    /// </summary>
    public GameObject GetRandomItem(bool checkHit, int x, int y, int z)
    {
        int itemIndex = UnityEngine.Random.Range(0, itemsList.Count);
        if (checkHit)
        {
            while (CheckItemHit(itemsList[itemIndex], x, y, z))
            {
                itemIndex = UnityEngine.Random.Range(0, itemsList.Count);
            }
        }
        lastId = itemsList[itemIndex];
        return itemsPoolDictionary[lastId].GetPooledObject();
    }

    public void GetPositionCoordinates(Vector3 pos, out int x, out int y, out int z)
    {
        srCubeGrid.GetPositionCoordinates(pos, out x, out y, out z);
    }

    /// <summary>
    /// Tests the id already stored at the cell; ActivatePossibleMoves calls this after a trial
    /// swap.
    /// </summary>
    private bool CheckItemHit(int x, int y, int z)
    {
        return CheckItemHit(levelData[y * (colCount * depthCount) + x * depthCount + z], x, y, z);
    }

    /// <summary>
    /// Answers whether id placed at (x, y, z) would sit in a straight line of three equal ids,
    /// checking along each axis the two cells before, the two after, and one on each side. Only
    /// neighbours are read, so the cell's own stored value does not matter. Example on y: with id 4
    /// at y - 1 and y + 1 and 1 &lt;= y &lt; rowCount - 1, the third test returns true.
    /// </summary>
    private bool CheckItemHit(int id, int x, int y, int z)
    {
        
        // Each bound keeps the probed cells inside the board: y >= 2 allows reading y - 2, and y <
        // rowCount - 2 allows reading y + 2.
        if (y >= 2)
        {
            if (levelData[(y - 1) * (colCount * depthCount) + x * depthCount + z] == id &&
                levelData[(y - 2) * (colCount * depthCount) + x * depthCount + z] == id)
            {
                return true;
            }
        }

        if (y < rowCount - 2)
        {
            if (levelData[(y + 1) * (colCount * depthCount) + x * depthCount + z] == id &&
                levelData[(y + 2) * (colCount * depthCount) + x * depthCount + z] == id)
            {
                return true;
            }
        }

        
        
        if (y >= 1 && y < (rowCount - 1))
        {
            if (levelData[(y - 1) * (colCount * depthCount) + x * depthCount + z] == id &&
                levelData[(y + 1) * (colCount * depthCount) + x * depthCount + z] == id)
            {
                return true;
            }
        }

        

        
        if (x >= 2)
        {
            if (levelData[y * (colCount * depthCount) + (x - 1) * depthCount + z] == id &&
                levelData[y * (colCount * depthCount) + (x - 2) * depthCount + z] == id)
            {
                return true;
            }
        }

        if (x < colCount - 2)
        {
            if (levelData[y * (colCount * depthCount) + (x + 1) * depthCount + z] == id &&
                levelData[y * (colCount * depthCount) + (x + 2) * depthCount + z] == id)
            {
                return true;
            }
        }

        if (x >= 1 && x < (colCount - 1))
        {
            if (levelData[y * (colCount * depthCount) + (x - 1) * depthCount + z] == id &&
                levelData[y * (colCount * depthCount) + (x + 1) * depthCount + z] == id)
            {
                return true;
            }
        }


        
        if (z >= 2)
        {
            if (levelData[y * (colCount * depthCount) + x * depthCount + (z - 1)] == id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z - 2)] == id)
            {
                return true;
            }
        }

        if (z < depthCount - 2)
        {
            if (levelData[y * (colCount * depthCount) + x * depthCount + (z + 1)] == id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z + 2)] == id)
            {
                return true;
            }
        }

        if (z >= 1 && z < (depthCount - 1))
        {
            if (levelData[y * (colCount * depthCount) + x * depthCount + (z - 1)] == id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z + 1)] == id)
            {
                return true;
            }
        }

        

        return false;
    }

    /// <summary>
    /// Resets all 1000 cells, not only those of the current board, to None.
    /// </summary>
    private void ClearLevelData()
    {
        for (int i= 0;i<levelData.Length;i++)
        {
            levelData[i] = (int)ItemId.None;
        }

    }

    /// <summary>
    /// Parses the level XML into the board state and returns false at the first inconsistency.
    /// ClearLevel runs before parsing, so a failed load has already dropped the old level and keeps
    /// whatever was parsed up to that point.
    /// </summary>
    private bool innerLoadLevel(int lvl)
    {
        int id;
        int tmpIndex;
        // A töltőkomponens kiolvasása
        LevelLoader loader = this.goLevelLoader.GetComponent<LevelLoader>();

        
        if (loader == null) return false;

        if (lvl >= loader.levelXML.Length)
        {
            // With 5 XML assets, a request for level 7 loads index 4.
            lvl = loader.levelXML.Length-1;
        }
        // Töröljünk mindent!
        ClearLevel();

        // XML beolvasása
        string xml = loader.levelXML[lvl].text;
        XmlDocument levelDoc = new XmlDocument();
        // A null XmlResolver stops the parser from fetching external resources named in the XML.
        levelDoc.XmlResolver = null;
        StringReader reader = new StringReader(xml);
        levelDoc.Load(reader);
        // GetXmlInteger results are taken as they come; the dimensions and counts are not
        // range-checked here.
        rowCount = loader.GetXmlInteger(levelDoc, "//level/rows");
        colCount = loader.GetXmlInteger(levelDoc, "//level/cols");
        depthCount = loader.GetXmlInteger(levelDoc, "//level/depth");
        moves = loader.GetXmlInteger(levelDoc, "//level/moves");

        targetsCount = loader.GetXmlInteger(levelDoc, "//level/targets/count");

        oneStar = loader.GetXmlInteger(levelDoc, "//level/stars/one");
        twoStar = loader.GetXmlInteger(levelDoc, "//level/stars/two");
        threeStar = loader.GetXmlInteger(levelDoc, "//level/stars/three");

        // Valószínűségi kövek inicializálása az adott szinten
        string itemsPath = "//level/items";
        XmlNode itemsNode = levelDoc.SelectSingleNode(itemsPath);
        if (itemsNode != null)
        {
            // items lists the ids that may spawn, such as "3,5,8": slot i of goItemsPool becomes
            // the pool for the i-th id, so the list may not be longer than goItemsPool. int.Parse
            // throws on non-numeric text and Dictionary.Add throws on a repeated id.
            string[] items = itemsNode.InnerText.Split(new char[] { ',' });
            itemsCount = items.Length;
            for (int i = 0; i < itemsCount; i++)
            {
                if (i < goItemsPool.Length)
                {
                    id = int.Parse(items[i]);
                    if (jewels.Items.ContainsKey(id))
                    {
                        itemsList.Add(id);
                        ObjectPooler op = goItemsPool[i].GetComponent<ObjectPooler>();
                        
                        itemsPoolDictionary.Add(id, op);
                        // The pool gets the jewel prefab for this id and a size of 25 before its
                        // id is set.
                        op.InitPool(jewels.Items[id], 25);
                        op.id = id;
                    }
                    else
                    {
                        Debug.LogError("Level load error. Items id error!");
                        return false;
                    }
                }
                else
                {
                    Debug.LogError("Level load error. Pool index overload");
                    return false;
                }
            }
        }
        else
        {
            Debug.LogError("Level load error");
            return false;
        }

        // Targets are read from elements target0 up to target(count - 1), and each id must be a
        // known jewel with a positive count. Collected counts start at 0 and positions at
        // Vector3.zero; a repeated target id makes Dictionary.Add throw.
        for (int i = 0; i < targetsCount; i++)
        {
            int tid = loader.GetXmlInteger(levelDoc, "//level/targets/target" + i.ToString() + "/id");
            int tcount = loader.GetXmlInteger(levelDoc, "//level/targets/target" + i.ToString() + "/count");

            if (jewels.Items.ContainsKey(tid) && tcount > 0)
            {
                targetsDictionary.Add(tid, tcount);
                targetsCountDictionary.Add(tid, 0);
                targetsPosDictionary.Add(tid, Vector3.zero);
            }
            else
            {
                Debug.LogError("Level load error. Target error!");
                return false;
            }
        }



        // Each row{ri}/col{ci} element holds exactly depthCount comma-separated ids for that
        // column's z cells. With depthCount 3, row0/col1 = "5,7,5" fills flat indexes 3, 4 and 5.
        // A missing element or a wrong item count aborts the load. When rowCount or colCount is
        // not positive the board stays all None and the load still succeeds.
        if (rowCount > 0 && colCount > 0)
        {
            for (int ri = 0; ri < rowCount; ri++)
            {
                for (int ci = 0; ci < colCount; ci++)
                {
                    string path = "//level/row" + ri.ToString() + "/col" + ci.ToString();
                    XmlNode node = levelDoc.SelectSingleNode(path);

                    if (node != null)
                    {
                        string[] items = node.InnerText.Split(new char[] { ',' });
                        if (items.Length == depthCount)
                        {
                            for (int di = 0; di < items.Length; di++)
                            {
                                tmpIndex = (ri * (colCount * depthCount) + ci *depthCount + di);
                                levelData[tmpIndex] = int.Parse(items[di]);
                            }
                        }
                        else
                        {
                            // Ez egy biztonsági szelep, sérült pályán elindulni nem szabad!
                            Debug.LogError("Level load error. Column error! " + ri + ", " + ci + "");
                            return false;
                        }
                    }
                    else
                    {
                        // Ez egy biztonsági szelep, sérült pályán elindulni nem szabad!
                        Debug.LogError("Level load error. Column error! "+ri+", "+ci+"");
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Empties pools, target tables, the spawn list and the board so innerLoadLevel starts from
    /// nothing; the pools are cleared before itemsPoolDictionary drops them.
    /// Resources.UnloadUnusedAssets then frees assets no longer referenced.
    /// </summary>
    private void ClearLevel()
    {
        foreach (KeyValuePair<int, ObjectPooler> o in itemsPoolDictionary)
        {
            o.Value.ClearPool();
        }
        itemsPoolDictionary.Clear();

        targetsDictionary.Clear();
        targetsCountDictionary.Clear();
        targetsPosDictionary.Clear();
        itemsList.Clear();
        ClearLevelData();
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// Writes id into one cell. Coordinates of 10 or more on any axis are ignored, in line with the
    /// 10 by 10 by 10 capacity of levelData.
    /// </summary>
    public void SetItem(int id, int x, int y, int z)
    {
        if (x < 10 && y < 10 && z < 10)
        {
            levelData[y * (colCount * depthCount) + x * depthCount + z] = id;
        }
    }

    /// <summary>
    /// Looks three cells out in each direction from (x, y, z) for the patterns id, other, id and
    /// other, id, id. Example going down: id 6 at y + 1, 2 at y + 2 and 6 at y + 3 match the first
    /// pattern. Each direction needs three cells of room, hence the &gt;= 3 and &lt; count - 3
    /// bounds.
    /// </summary>
    private bool CheckPossibleMove(int id, int x, int y, int z)
    {
        if (y >= 3)
        {
            if (levelData[(y - 1) * (colCount * depthCount) + x * depthCount + z] == id &&
                levelData[(y - 2) * (colCount * depthCount) + x * depthCount + z] != id && 
                levelData[(y - 3) * (colCount * depthCount) + x * depthCount + z] == id)
            {
                return true;
            }
            else if (levelData[(y - 1) * (colCount * depthCount) + x * depthCount + z] != id &&
                levelData[(y - 2) * (colCount * depthCount) + x * depthCount + z] == id &&
                levelData[(y - 3) * (colCount * depthCount) + x * depthCount + z] == id)
            {
                return true;
            }
        }

        if (y < rowCount - 3)
        {
            if (levelData[(y + 1) * (colCount * depthCount) + x * depthCount + z] == id &&
                levelData[(y + 2) * (colCount * depthCount) + x * depthCount + z] != id &&
                levelData[(y + 3) * (colCount * depthCount) + x * depthCount + z] == id)
            {
                return true;
            }
            else if (levelData[(y + 1) * (colCount * depthCount) + x * depthCount + z] != id &&
                levelData[(y + 2) * (colCount * depthCount) + x * depthCount + z] == id &&
                levelData[(y + 3) * (colCount * depthCount) + x * depthCount + z] == id)
            {
                return true;
            }
        }


        if (x >= 3)
        {
            if (levelData[y * (colCount * depthCount) + (x-1) * depthCount + z] == id && 
                levelData[y * (colCount * depthCount) + (x-2) * depthCount + z] != id && 
                levelData[y * (colCount * depthCount) + (x-3) * depthCount + z] == id)
            {
                return true;
            }
            else if (levelData[y * (colCount * depthCount) + (x - 1) * depthCount + z] != id &&
                levelData[y * (colCount * depthCount) + (x - 2) * depthCount + z] == id &&
                levelData[y * (colCount * depthCount) + (x - 3) * depthCount + z] == id)
            {
                return true;
            }
        }

        if (x < colCount - 3)
        {
            if (levelData[y * (colCount * depthCount) + (x + 1) * depthCount + z] == id &&
                levelData[y * (colCount * depthCount) + (x + 2) * depthCount + z] != id &&
                levelData[y * (colCount * depthCount) + (x + 3) * depthCount + z] == id)
            {
                return true;
            }
            else if (levelData[y * (colCount * depthCount) + (x + 1) * depthCount + z] != id &&
                levelData[y * (colCount * depthCount) + (x + 2) * depthCount + z] == id &&
                levelData[y * (colCount * depthCount) + (x + 3) * depthCount + z] == id)
            {
                return true;
            }
        }

        if (z >= 3)
        {
            if (levelData[y * (colCount * depthCount) + x * depthCount + (z - 1)] == id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z - 2)] != id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z - 3)] == id)
            {
                return true;
            }
            else if (levelData[y * (colCount * depthCount) + x * depthCount + (z - 1)] != id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z - 2)] == id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z - 3)] == id)
            {
                return true;
            }
        }

        if (z < depthCount - 3)
        {
            if (levelData[y * (colCount * depthCount) + x * depthCount + (z + 1)] == id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z + 2)] != id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z + 3)] == id)
            {
                return true;
            }
            else if (levelData[y * (colCount * depthCount) + x * depthCount + (z + 1)] != id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z + 2)] == id &&
                levelData[y * (colCount * depthCount) + x * depthCount + (z + 3)] == id)
            {
                return true;
            }
        }

        return false;
    }



    /// <summary>
    /// Hides every hint box and resets all six direction flags; runs before each new hint pass and
    /// after every match check.
    /// </summary>
    private void ClearCanGo()
    {
        opPossibleMoves.DisableAll();
        canGoUp = false;
        canGoDown = false;
        canGoRight = false;
        canGoLeft = false;
        canGoForward = false;
        canGoBackward = false;
    }

    public void DisablePossibleMoveBoxes()
    {

        ClearCanGo();
    }

    /// <summary>
    /// Places one pooled hint box at the world position of the given cell and shows it.
    /// </summary>
    private void ActivatePossibleMoveBox(int x, int y, int z)
    {
        GameObject go = opPossibleMoves.GetPooledObject();
        go.transform.position = srCubeGrid.GetPosition(x, y, z);
        go.SetActive(true);
    }

    /// <summary>
    /// Takes two grid coordinates as Vector3, truncated to int, and finds the jewel at each by a
    /// 0.1-radius overlap on the lmJewelery layer, using the first collider found. Only if both
    /// cells hold a Jewel are the two moved to each other's positions and their ids swapped in
    /// levelData. Otherwise nothing changes and false is returned.
    /// </summary>
    public bool SwapObjects(Vector3 obj1, Vector3 obj2)
    {
        Vector3 pos1 = srCubeGrid.GetPosition((int)obj1.x, (int)obj1.y, (int)obj1.z);
        Vector3 pos2 = srCubeGrid.GetPosition((int)obj2.x, (int)obj2.y, (int)obj2.z);
        Collider[] objs1 = Physics.OverlapSphere(pos1, 0.1f, lmJewelery);
        Collider[] objs2 = Physics.OverlapSphere(pos2, 0.1f, lmJewelery);
        if (objs1.Length > 0 && objs2.Length > 0)
        {
            swapJewel1 = objs1[0].transform.GetComponent<Jewel>();
            swapJewel2 = objs2[0].transform.GetComponent<Jewel>();

            if (swapJewel1 != null && swapJewel2 != null)
            {
                swapJewel1.MoveTo(pos2);
                swapJewel2.MoveTo(pos1);
                SwapItems(
                     (int)obj1.x, (int)obj1.y, (int)obj1.z,
                     (int)obj2.x, (int)obj2.y, (int)obj2.z
                    );
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Exchanges two board cells through tmpId. Calling it twice with the same arguments restores
    /// the board, which ActivatePossibleMoves relies on.
    /// </summary>
    private void SwapItems(int sx, int sy, int sz, int dx,int dy,int dz)
    {
        int dindex = dy * (colCount * depthCount) + dx * depthCount + dz;
        int sindex = sy * (colCount * depthCount) + sx * depthCount + sz;

        int tmpId = levelData[dindex];
        levelData[dindex] = levelData[sindex];
        levelData[sindex] = tmpId;
    }

    
    /// <summary>
    /// Converts the picked world position to a cell. Then, for each of the six neighbours that
    /// exists, it swaps the two cells in levelData, asks CheckItemHit at both and swaps back. A hit
    /// shows a hint box on the neighbour and sets its flag. Example: a column reading 4, 2, 4, 4
    /// from y = 0 with the 2 picked: swapping up puts 4 at y = 1 above two 4s, so canGoUp becomes
    /// true.
    /// </summary>
    public void ActivatePossibleMoves(Vector3 pos) 
    {
        int x, y, z;
        x = srCubeGrid.GetX(pos);
        y = srCubeGrid.GetY(pos);
        z = srCubeGrid.GetZ(pos);
        
        // Earlier hints are cleared first, so only the current cell's moves are shown.
        ClearCanGo();

        // Up
        if (y > 0)
        {
            // Megcserélés eredményét kell megnézni.
            SwapItems(x, y, z, x, y - 1, z);
            // Both cells are tested because either stone may complete a run after the swap.
            if (CheckItemHit(x, y, z) || CheckItemHit(x, y - 1, z))
            {
                //Activate
                ActivatePossibleMoveBox(x, y - 1, z);
                canGoUp = true;
            }
            // Eredeti állapotra visszaállítjuk
            SwapItems(x, y, z, x, y - 1, z);
        }

        // Down
        if (y < rowCount-1)
        {
            // Megcserélés eredményét kell megnézni.
            SwapItems(x, y, z, x, y + 1, z);
            if (CheckItemHit(x, y, z) || CheckItemHit(x, y + 1, z))
            {
                //Activate
                ActivatePossibleMoveBox(x, y + 1, z);
                canGoDown = true;

            }
            // Eredeti állapotra visszaállítjuk
            SwapItems(x, y, z, x, y + 1, z);
        }

        // Left
        if (x > 0)
        {
            // Megcserélés eredményét kell megnézni.
            SwapItems(x, y, z, x - 1, y, z);
            if (CheckItemHit(x, y, z) || CheckItemHit(x - 1, y, z))
            {
                //Activate
                ActivatePossibleMoveBox(x - 1, y, z);
                canGoLeft = true;
            }
            // Eredeti állapotra visszaállítjuk
            SwapItems(x, y, z, x - 1, y, z);
        }

        // Right
        if (x < colCount-1)
        {
            // Megcserélés eredményét kell megnézni.
            SwapItems(x, y, z, x + 1, y, z);
            if (CheckItemHit(x, y, z) || CheckItemHit(x + 1, y, z))
            {
                //Activate
                ActivatePossibleMoveBox(x + 1, y, z);
                canGoRight = true;
            }
            // Eredeti állapotra visszaállítjuk
            SwapItems(x, y, z, x + 1, y, z);
        }

        // Backward
        if (z > 0)
        {
            // Megcserélés eredményét kell megnézni.
            SwapItems(x, y, z, x, y, z - 1);
            if (CheckItemHit(x, y, z) || CheckItemHit(x, y, z - 1))
            {
                //Activate
                ActivatePossibleMoveBox(x, y, z - 1);
                canGoBackward = true;
            }
            // Eredeti állapotra visszaállítjuk
            SwapItems(x, y, z, x, y, z - 1);
        }

        // Forward
        if (z < depthCount-1)
        {
            // Megcserélés eredményét kell megnézni.
            SwapItems(x, y, z, x, y, z + 1);
            if (CheckItemHit(x, y, z) || CheckItemHit(x, y, z + 1))
            {
                //Activate
                ActivatePossibleMoveBox(x, y, z + 1);
                canGoForward = true;
            }
            // Eredeti állapotra visszaállítjuk
            SwapItems(x, y, z, x, y, z + 1);
        }
    }


    /// <summary>
    /// Scans every cell with CheckItemHitFinished, which gathers all runs into finishedDictionary
    /// keyed by flat index, so a cell shared by two crossing runs is counted once. If at least
    /// three cells were gathered, each one gets a particle, is set to Empty, is sent to the chest
    /// and adds to the score. The return value says whether anything matched; move hints are
    /// cleared either way.
    /// </summary>
    public bool CheckFinishedMove()
    {
        bool success = false;
        bool targetFlag = false;
        finishedDictionary.Clear();
        for (int ri = 0; ri < rowCount; ri++)
        {
            for (int ci = 0; ci < colCount; ci++)
            {
                for (int di = 0; di < depthCount; di++)
                {
                    if (CheckItemHitFinished(ci, ri, di))
                    {
                    }
                }
            }
        }

        DisablePossibleMoveBoxes();

        int count = finishedDictionary.Count;
        // baseScore and hitScore are per-level starting values that rise with each jewel. If
        // GetHitScore gives 50, three target jewels add 80, 110 and 140; if GetBaseScore gives 10,
        // three ordinary jewels add 10, 20 and 30.
        int baseScore = GameConsts.Level.GetBaseScore(currentLevel);
        int hitScore = GameConsts.Level.GetHitScore(currentLevel);
        
        if (count >= 3)
        {
            if (animChest != null)
            {
                animChest.SetTrigger("Open");
            }
            success = true;

            foreach (KeyValuePair<int, GameObject> entry in finishedDictionary)
            {

                Jewel jewel = entry.Value.GetComponent<Jewel>();
                if (jewel != null)
                {
                    GameObject goParticle = opSuccessParticlePool.GetPooledObject();
                    goParticle.transform.position = entry.Value.transform.position;
                    goParticle.SetActive(true);

                    // Empty rather than None, so that UpdateGrid refills this cell.
                    levelData[entry.Key] = (int)ItemId.Empty;
                    
                    // A jewel whose id is a level target raises that target's collected count and
                    // marks the move as a target hit for the sound choice.
                    if (targetsCountDictionary.ContainsKey(jewel.id))
                    {
                        targetsCountDictionary[jewel.id]++;
                        jewel.SetCollected(trChest.position, trChest.position);
                        targetFlag = true;

                        hitScore += 30;
                        collectedScore += hitScore;
                    }
                    else
                    {
                        jewel.SetCollected(trChest.position, trChest.position);

                        collectedScore += baseScore;
                        baseScore += 10;
                    }
                }
            }
            // One random clip from acSuccess plays when any target jewel was collected, otherwise
            // acSuccessBase.
            if (targetFlag)
            {
                AudioManager.Instance.PlayClip(acSuccess[UnityEngine.Random.Range(0, acSuccess.Length)]);
            }
            else
            {
                AudioManager.Instance.PlayClip(acSuccessBase);
            }

        }


        return success;
    }

    /// <summary>
    /// Finds the object sitting at a cell by a 0.1-radius overlap on lmJewelery; returns the first
    /// hit, or null when the cell has no collider.
    /// </summary>
    private GameObject GetGameObjectFromPos(int x, int y, int z)
    {
        Vector3 pos = srCubeGrid.GetPosition(x, y, z);
        Collider[] coll = Physics.OverlapSphere(pos, 0.1f, lmJewelery);
        if (coll.Length > 0)
        {
            return coll[0].transform.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Resets both run buffers before a new run is traced.
    /// </summary>
    private void ClearGoFinished()
    {
        for (int i = 0; i < goFinished.Length; i++)
        {
            goFinished[i] = null;
            goFinishedIndex[i] = 0;
        }
    }

    /// <summary>
    /// Commits the traced run in slots 0 to count - 1 to finishedDictionary when it holds three or
    /// more cells, skipping indexes already recorded. Only slot 0 can hold null, because
    /// CheckSingleItem stores found objects only; a null there returns false before anything is
    /// added.
    /// </summary>
    private bool SetFinished(int count)
    {
        if (count >= 3)
        {
            for (int c = 0; c < count; c++)
            {
                if (!finishedDictionary.ContainsKey(goFinishedIndex[c]))
                {
                    if (goFinished[c] == null) return false;
                    finishedDictionary.Add(goFinishedIndex[c], goFinished[c]);
                }
            }
            return true;
        }
        return false;

    }

    /// <summary>
    /// Extends the current run by one cell. If the flat index lies inside levelData, the cell holds
    /// id and an object is found there, it is stored at slot count and count goes up. Any failure
    /// returns false, which ends the caller's walk.
    /// </summary>
    private bool CheckSingleItem(int id, ref int count, int x, int y, int z)
    {
        int tmpIndex = y * (colCount * depthCount) + x * depthCount + z;
        if (tmpIndex < 0 || tmpIndex >= levelData.Length) return false;

        if (levelData[(y * (colCount * depthCount) + x * depthCount + z)] == id)
        {
            GameObject obj = GetGameObjectFromPos(x, y, z);
            if (obj == null)
            {
                return false;
            }
            goFinished[count] = obj;
            goFinishedIndex[count] = (y * (colCount * depthCount) + x * depthCount + z);
            count++;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts a new run with the origin cell in slot 0, so count begins at 1; the origin object may
    /// be null if nothing is found there.
    /// </summary>
    private void SetUpFinished(out int count, int x, int y, int z)
    {
        ClearGoFinished();
        count = 0;
        goFinished[count] = GetGameObjectFromPos(x, y, z);
        goFinishedIndex[count] = (y * (colCount * depthCount) + x * depthCount + z);
        count++;
    }

    /// <summary>
    /// For each direction with at least two cells of room, starts a run at (x, y, z) and walks
    /// outward while cells match id, then lets SetFinished keep runs of three or more. A run is
    /// found only from its ends: for equal ids at y = 2, 3 and 4, the scans from 2 and from 4 each
    /// reach count 3, while from 3 each direction stops at count 2. Returns true when any direction
    /// recorded a run.
    /// </summary>
    private bool CheckItemHitFinished(int x, int y, int z)
    {

        int id, count;
        bool found = false;
        id = levelData[(y * (colCount * depthCount) + x * depthCount + z)];
        // Cells already cleared to Empty never start a run.
        if (id == (int)ItemId.Empty) return false;

        if (y >= 2)
        {
            SetUpFinished(out count, x, y, z);
            for (int i = y - 1; i >= 0; i--)
            {
                if (!CheckSingleItem(id, ref count, x, i, z))
                {
                    break;
                }
            }
            if (SetFinished(count)) found = true;
        }

        if (y < (rowCount - 2))
        {
            SetUpFinished(out count, x, y, z);
            for (int i = y + 1; i < rowCount; i++)
            {
                if (!CheckSingleItem(id, ref count, x, i, z))
                {
                    break;
                }
            }
            if (SetFinished(count)) found = true;
        }

        if (x >= 2)
        {
            SetUpFinished(out count, x, y, z);
            for (int i = x - 1; i >= 0; i--)
            {
                if (!CheckSingleItem(id, ref count, i, y, z))
                {
                    break;
                }
            }
            if (SetFinished(count)) found = true;
        }

        if (x < (colCount - 2))
        {
            SetUpFinished(out count, x, y, z);
            for (int i = x + 1; i < colCount; i++)
            {
                if (!CheckSingleItem(id, ref count, i, y, z))
                {
                    break;
                }
            }
            if (SetFinished(count)) found = true;
        }

        if (z >= 2)
        {
            SetUpFinished(out count, x, y, z);
            for (int i = z - 1; i >= 0; i--)
            {
                if (!CheckSingleItem(id, ref count, x, y, i))
                {
                    break;
                }
            }
            if (SetFinished(count)) found = true;
        }

        if (z < (depthCount - 2))
        {
            SetUpFinished(out count, x, y, z);
            for (int i = z + 1; i < depthCount; i++)
            {
                if (!CheckSingleItem(id, ref count, x, y, i))
                {
                    break;
                }
            }
            if (SetFinished(count)) found = true;
        }



        return found;
    }

    /// <summary>
    /// Applies gravity from the bottom row (largest ri) upward. For each Empty cell it looks above
    /// for the nearest cell that is not Empty, moves its id down, empties the source and animates
    /// its jewel; the emptied source is visited later in the same pass. When everything above is
    /// Empty, or the cell is in row 0, a new jewel is spawned. Example with rows 0 to 2 holding A,
    /// Empty, Empty: A drops to row 2, then rows 1 and 0 each get a new jewel.
    /// </summary>
    public void UpdateGrid()
    {
        // Reset, so AllItemsInIdle only waits for jewels touched in this pass.
        finishedJewelList.Clear();
        int tmpIndex, prevIndex;
        GameObject tmpObj;
        
        for (int ri = rowCount - 1; ri >= 0; ri--)
        {
            for (int ci = 0; ci < colCount; ci++)
            {
                for (int di = 0; di < depthCount; di++)
                {
                    tmpIndex = (ri * (colCount * depthCount) + ci * depthCount + di);
                    if (levelData[tmpIndex] == (int)ItemId.Empty)
                    {

                        if (ri > 0)
                        {
                            // Ha üres akkor érdemes nézni van -e felette kő
                            for (int i = ri - 1; i >= 0; i--)
                            {
                                prevIndex = (i * (colCount * depthCount) + ci * depthCount + di);
                                // Ha felette is üres akkor nincs sok értelme
                                if (levelData[prevIndex] != (int)ItemId.Empty)
                                {
                                    // Mozgatjuk a követ a memóriában
                                    levelData[tmpIndex] = levelData[prevIndex];
                                    levelData[prevIndex] = (int)ItemId.Empty;
                                    // The object is looked up at the source cell, where it still
                                    // stands until MoveDown animates it; a cell without a collider
                                    // moves only in levelData.
                                    tmpObj = GetGameObjectFromPos(ci, i, di);
                                    if (tmpObj != null)
                                    {
                                        tmpJewel = tmpObj.GetComponent<Jewel>();
                                        finishedJewelList.Add(tmpJewel);
                                        tmpJewel.MoveDown(srCubeGrid.GetPosition(ci, ri, di));
                                    }
                                    break;
                                }
                                else if(i == 0 && levelData[prevIndex] == (int)ItemId.Empty)
                                {
                                    // Reached only when the topmost cell in the column is also
                                    // Empty.
                                    CreateNewItem(tmpIndex, ci, ri, di);
                                }
                            }
                        }
                        else
                        {
                            CreateNewItem(tmpIndex, ci, ri, di);
                        }


                    }
                }
            }
        }


    }

    /// <summary>
    /// Spawns a random jewel at row -1, one cell beyond row 0, with no match check, and sends it to
    /// the target cell with CreateNew. levelData takes lastId, which GetRandomItem has just set, so
    /// GetRandomItem must run before that write. An awake particle and a sound play at the spawn
    /// point.
    /// </summary>
    private void CreateNewItem(int index, int x, int y, int z)
    {
        GameObject go = GetRandomItem(false, 0, 0, 0);
        Vector3 start = srCubeGrid.GetPosition(x, -1, z);
        go.transform.position = start;
        go.SetActive(true);
        tmpJewel = go.GetComponent<Jewel>();
        finishedJewelList.Add(tmpJewel);
        tmpJewel.CreateNew(srCubeGrid.GetPosition(x, y, z));
        levelData[index] = lastId;
        
        go = opAwakeParticlePool.GetPooledObject();
        go.transform.position = start;
        go.SetActive(true);
        AudioManager.Instance.PlayClipAtPoint(acAwake, start);
    }

    /// <summary>
    /// True when every jewel moved or spawned by the last UpdateGrid pass is Idle; an empty list
    /// counts as settled.
    /// </summary>
    public bool AllItemsInIdle()
    {
        for (int i = 0; i < finishedJewelList.Count; i++)
        {
            if(finishedJewelList[i].state != GameConsts.JewelStates.Idle)
            {
                return false;
            }
        }

        return true;
    }


    public GameObject GetItemGameObject(int id)
    {
        return jewels.GetJewel(id);
    }

    /// <summary>
    /// Reports the collected and required counts for a target id, or -1 for both when the id is not
    /// a target of this level.
    /// </summary>
    public void GetTargetCounters(int id, out int collected, out int target)
    {
        if (targetsDictionary.ContainsKey(id) && targetsCountDictionary.ContainsKey(id))
        {
            collected = targetsCountDictionary[id];
            target = targetsDictionary[id];
        }
        else
        {
            collected = -1;
            target = -1;
        }
    }

    /// <summary>
    /// Stores a position only for ids loaded as targets; other ids are ignored.
    /// </summary>
    public void UpdateTargetPos(int id,Vector3 pos)
    {
        if (targetsPosDictionary.ContainsKey(id))
        {
            targetsPosDictionary[id] = pos;
        }
    }

    /// <summary>
    /// Hands out the score gathered since the previous call and resets it to zero, so each point is
    /// returned only once.
    /// </summary>
    public int GetCollectedScore()
    {
        int returnVal = collectedScore;
        collectedScore = 0;
        return returnVal;
    }

    /// <summary>
    /// Adds one star for each threshold reached, each compared separately. With thresholds 100, 200
    /// and 300, a score of 250 gives 2 and a score of 99 gives 0.
    /// </summary>
    public int GetStarsCount(int score)
    {
        int returnVal = 0;
        if (score >= oneStar)
        {
            returnVal++;
        }
        if (score >= twoStar)
        {
            returnVal++;
        }
        if (score >= threeStar)
        {
            returnVal++;
        }

        return returnVal;
    }
}
