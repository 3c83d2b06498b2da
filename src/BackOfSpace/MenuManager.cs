using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// The main menu's "new" markers, one per entry, shown until that entry is discovered.
    /// GameManager.Awake sets main.
    /// </summary>
    public class MenuManager : MonoBehaviour {

        public GameObject newStats;
        public GameObject newSystem;
        public GameObject newSell;
        public GameObject newBuy;

        public static MenuManager main;

        public void Refresh() {
            GameSaveData save = SaveLoadManager.main.gameSaveData;
            newStats.SetActive(!save.statDiscovered);
            newSystem.SetActive(!save.sysDiscovered);
            newSell.SetActive(!save.sellDiscovered);
            newBuy.SetActive(!save.buyDiscovered);
        }
    }
}
