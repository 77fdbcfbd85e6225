/*
 * Runs the in-game menus as a singleton: system menu, inventory, note book and the two demo
 * panels. Three coroutines started in Start each wait for input and toggle a panel. They stop time
 * through Time.timeScale and mark GameManager.instance.isOpenUI while a panel is up. Update sets
 * timeScale back to 1 only when no pausing panel is open, and on a mouse click it selects the
 * nearest active button. The note book is a list of UIPage objects. TurnPage picks the next or
 * previous enabled page, reparents its page transforms into the display slots, and EndNext or
 * EndPrev finish the swap and clear moveNotePage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {
    public static UIManager instance;
    public GameObject ingameObj;
    public GameObject inventoryObj;
    public GameObject SystemObj;
    public GameObject lodingPanelObj;
    public GameObject noteObj;
    public GameObject DemoInfoObj;
    public GameObject DemoSystemObj;
    public Button firstItemBtn;
    public Button saveBtn;
    public Button nullBtn;
    public Transform nextLeftPageTR;
    public Transform nextRightPageTR;
    public Transform currLeftPageTR;
    public Transform currRightPageTR;
    public System.Collections.Generic.List<UIPage> Pages;
    public int currentPage;
    public int nextPage;
    public int prevPage;
    public int tempPage;
    public SystemMessageIndicater sysMsgIndicter;

    public float time_open_ui_panel = 0.1f;
    public float time_close_ui_panel = 0.1f;

    /// <summary>
    /// A later instance removes only this component, not its GameObject, and the first instance
    /// stays in use.
    /// </summary>
    void Awake() {
        if(instance) {
            Destroy(this);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Each panel is switched on once before being hidden, so components beneath it that started
    /// inactive get their Awake call first.
    /// </summary>
    void Start () {
        ingameObj.SetActive(true);
        inventoryObj.SetActive(true);
        SystemObj.SetActive(true);
        lodingPanelObj.SetActive(true);
        noteObj.SetActive(true);
        inventoryObj.SetActive(false);
        SystemObj.SetActive(false);
        lodingPanelObj.SetActive(false);
        noteObj.SetActive(false);
        StartCoroutine(SystemKeyListener());
        StartCoroutine(NoteKeyListener());
        StartCoroutine(DemoKeyListner());
    }

    void Update()
    {
        // Click 했을 때 가장 가까운 Button을 Select Controller를 Click 한 경우에는 해당 위치가 정확하지 않기 때문에 Controller는 좌표값이 ZeroVector임.
        if (Input.GetMouseButtonDown(0))
        {
            // Starts very large so the first active, enabled button always becomes the candidate.
            float closestDistance = int.MaxValue;
            Button closestButton = null;
            Button[] buttons = FindObjectsOfType<Button>();

            foreach (Button button in buttons)
            {
                float distance = Vector3.Distance(button.transform.position, Input.mousePosition);

                // 가장 가까운 버튼이고, deactive 상태가 아닌 경우
                if (distance < closestDistance && button.gameObject.activeInHierarchy && button.enabled)
                {
                    closestDistance = distance;
                    closestButton = button;
                }
            }

            // EventSystem을 우리가 찾은 Button으로 Select
            if (closestButton != null)
                closestButton.Select();
        }

        // The demo panels keep time stopped every frame, overriding anything the listeners set.
        if (DemoInfoObj.activeSelf || DemoSystemObj.activeSelf) {
            Time.timeScale = 0;
        }
        else if (!SystemObj.activeSelf && !inventoryObj.activeSelf && !noteObj.activeSelf) { // 시스템 메뉴, 인벤토리, 노트가 열려 있으면 멈춘 채로 둔다
            Time.timeScale = 1;
        }
    }

    IEnumerator SystemKeyListener() {
        SystemObj.SetActive(false);
        noteObj.SetActive(false);
        inventoryObj.SetActive(false);
        while (true) {
            // Opens on a System release, or when something else has already activated SystemObj.
            yield return new WaitUntil(() => Input.GetButtonUp("System") || SystemObj.activeSelf);
            // Skipping a frame lets the button release that opened the menu pass before the inner
            // loop reads input.
            yield return null;
            SystemObj.SetActive(true);
            saveBtn.Select();
            Time.timeScale = 0;
            GameManager.instance.isOpenUI = true;
            while(SystemObj.activeSelf) {
                // B and System restore time but leave SystemObj active until it is hidden below;
                // Map opens the note and leaves time stopped.
                if (Input.GetButtonUp("A Button")) { yield return null; continue; }
                if (Input.GetButtonUp("B Button")) { Time.timeScale = 1; break; }
                if (Input.GetButtonUp("Map")) { noteObj.SetActive(true);break; }
                if (Input.GetButtonUp("System")) { Time.timeScale = 1; break; }
                yield return null;
            }
            // Reached when the menu's inventory button has called OpenInventory, which hides
            // SystemObj and ends the loop above.
            if (inventoryObj.activeSelf) yield return StartCoroutine(InventoryManager.instance.OpenInventory()); // 메뉴의 인벤토리 버튼
            if(SystemObj.activeSelf == false) {
                Time.timeScale = 1;
                GameManager.instance.isOpenUI = false;
                yield return new WaitForSeconds(time_close_ui_panel);
            }
            lodingPanelObj.SetActive(false);
            SystemObj.SetActive(false);
            if (noteObj.activeSelf) { Pages[currentPage].leftPageTR.parent = currLeftPageTR; Pages[currentPage].rightPageTR.parent = currRightPageTR; } // 지금 페이지를 펼친다
            while (noteObj.activeSelf) { // 노트: 좌우로 열린 기억 페이지를 넘기고 B로 닫는다
                float h = Input.GetAxisRaw("Horizontal");
                if (Input.GetButtonUp("B Button")) noteObj.SetActive(false);
                else if (h != 0) {
                    TurnPage(h > 0);
                    // Waits for the page swap to end and the stick to return to centre, so one
                    // push turns one page.
                    yield return new WaitUntil(() => !moveNotePage && Input.GetAxisRaw("Horizontal") == 0);
                }
                yield return null;
            }
            // If time is still stopped, isOpenUI stays set and the loop goes straight back to
            // waiting.
            if (Time.timeScale == 0) continue;
            GameManager.instance.isOpenUI = false;
            // Holds the listener briefly so the same press cannot reopen the menu at once.
            yield return new WaitForSeconds(time_close_ui_panel);
        }
    }

    /// <summary>
    /// 0 asks DemoKeyListner to toggle the demo system panel, 1 asks NoteKeyListener to toggle the
    /// demo info panel, and 2 toggles the system panel and quits.
    /// </summary>
    public void SetDemoSystemActive(int i) {
        switch(i) {
            case 0:
                demoClosSys = true;
                break;
            case 1:
                demoSysOpenTabflag = true;
                break;
            case 2:
                DemoSystemObj.SetActive(!DemoSystemObj.activeSelf);
                Application.Quit();
                break;
        }
    }

    bool demoSysOpenTabflag = false, demoClosSys = false;
    IEnumerator DemoKeyListner() {
        while (true) {
            // Both demo listeners stay idle while any DemoLobby exists in the scene.
            yield return new WaitUntil(() => FindObjectOfType<DemoLobby>() == null);
            yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.Escape) || demoSysOpenTabflag || demoClosSys);
            yield return null;
            demoClosSys = false;
            // A wake-up caused by demoSysOpenTabflag belongs to NoteKeyListener, so no toggle
            // happens here.
            if (demoSysOpenTabflag == false) {
                // The time scale is chosen from the state before the toggle: closing an open panel
                // gives 1, opening a closed one gives 0.
                Time.timeScale = DemoSystemObj.activeSelf ? 1 : 0;
                DemoSystemObj.SetActive(!DemoSystemObj.activeSelf);
                if (DemoSystemObj.activeSelf) {
                    DemoSystemObj.GetComponentInChildren<Button>().Select();
                }
                GameManager.instance.isOpenUI = DemoSystemObj.activeSelf;
            }
        }
    }

    IEnumerator NoteKeyListener() {
        while (true) {
            yield return new WaitUntil(() => FindObjectOfType<DemoLobby>() == null);
            // && binds tighter than ||, so Tab works only in a dungeon, while the flag or Escape
            // with the info panel open work anywhere.
            yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.Tab) && GameManager.instance.isDungeon || demoSysOpenTabflag == true || (DemoInfoObj.activeSelf && Input.GetKeyDown(KeyCode.Escape)));
            yield return null;
            demoSysOpenTabflag = false;
            Time.timeScale = DemoInfoObj.activeSelf ? 1 : 0;
            DemoInfoObj.SetActive(!DemoInfoObj.activeSelf);
            GameManager.instance.isOpenUI = DemoInfoObj.activeSelf;
        }
    }
    /// <summary>
    /// True from TurnPage until EndNext or EndPrev finishes; the note loop waits on it.
    /// </summary>
    bool moveNotePage = false;
    /// <summary>
    /// One frame later it moves input to the new page, parents that page into the current slots,
    /// and returns the old page to its own holder. Rebind puts the old page's animators back in
    /// their default state.
    /// </summary>
    public IEnumerator EndNext() {
        yield return null;
        Pages[currentPage].TurnONBtn();
        Pages[tempPage].TurnOffBtn();
        Pages[currentPage].leftPageTR.parent = currLeftPageTR;
        Pages[currentPage].rightPageTR.parent = currRightPageTR;
        Pages[tempPage].leftPageTR.parent = Pages[tempPage].myPageTR;
        Pages[tempPage].rightPageTR.parent = Pages[tempPage].myPageTR;
        Pages[tempPage].leftPageTR.GetComponent<Animator>().Rebind();
        Pages[tempPage].rightPageTR.GetComponent<Animator>().Rebind();
        Debug.Log("End Next " + currentPage);
        yield return null;
        moveNotePage = false;
    }
    /// <summary>
    /// The previous page was already parented into the current slots by TurnPage, so only the old
    /// page is put back.
    /// </summary>
    public IEnumerator EndPrev() {
        yield return null;
        Pages[currentPage].TurnONBtn();
        Pages[tempPage].TurnOffBtn();
        Pages[tempPage].leftPageTR.parent = Pages[tempPage].myPageTR;
        Pages[tempPage].rightPageTR.parent = Pages[tempPage].myPageTR;
        Pages[tempPage].leftPageTR.GetComponent<Animator>().Rebind();
        Pages[tempPage].rightPageTR.GetComponent<Animator>().Rebind();
        yield return null;
        moveNotePage = false;
    }

    /// <summary>
    /// Selecting another button first makes the EventSystem take firstItemBtn as a fresh selection.
    /// </summary>
    public void OpenInventory() {
        SystemObj.SetActive(false);
        inventoryObj.SetActive(true);
        nullBtn.Select();
        firstItemBtn.Select();
        Time.timeScale = 0;
    }
    public void CloseInventory() {
        SystemObj.SetActive(false);
        inventoryObj.SetActive(false);
        Time.timeScale = 1;
    }
    
    /// <summary>
    /// Example: pages 0–3 with page 2 disabled and the current page 1 give next page 3. With no
    /// enabled page in that direction it returns early and moveNotePage stays false.
    /// </summary>
    void TurnPage(bool isNext) {
        if (isNext) GetNextPage(); else GetPrevPage();
        int page = isNext ? nextPage : prevPage;
        if (page == currentPage) return;
        moveNotePage = true;
        tempPage = currentPage;
        currentPage = page;
        Pages[page].leftPageTR.parent = isNext ? nextLeftPageTR : currLeftPageTR;
        Pages[page].rightPageTR.parent = isNext ? nextRightPageTR : currRightPageTR;
        StartCoroutine(isNext ? EndNext() : EndPrev()); // 넘기는 애니메이션 없이 바로 끝낸다
    }

    /// <summary>
    /// Falls back to currentPage when no later page is enabled.
    /// </summary>
    void GetNextPage() {
        nextPage = currentPage;
        for (int i = currentPage + 1; i < Pages.Count; i++) {
            if(Pages[i].isEnabled) {
                nextPage = i;
                break;
            }
        }
    }
    /// <summary>
    /// Falls back to currentPage when no earlier page is enabled.
    /// </summary>
    void GetPrevPage() {
        prevPage = currentPage;
        for (int i = currentPage - 1; i >= 0; i--) {
            if(Pages[i].isEnabled) {
                prevPage = i;
                break;
            }
        }
    }

    /// <summary>
    /// Callers can yield on this to wait until the indicator finishes showing the message.
    /// </summary>
    public IEnumerator IndicateSystemMessage(SystemMessages msg) {
        yield return StartCoroutine(sysMsgIndicter.MessageIndicate(msg));
    }
}
