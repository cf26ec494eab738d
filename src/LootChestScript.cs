/*
 * A loot chest that fills itself with random wands and potions and that the local player can open.
 * Awake moves the chest under the nearest level root and checks that a LootRandomizer sits above
 * it. It then finds the GameGenerator, sorts its wands into five rarity lists and draws the
 * chest's contents from them. Pressing E inside the trigger plays the open animation and sends
 * ChestOpened with chestIndex to the other clients through the generator's PhotonView.
 * ReleaseTheItems spawns the contents on the master client, or locally when offline. It sends
 * their view IDs so other clients push the same objects out in ForceItemsOutOfChest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;

[PrimaryObject]
public class LootChestScript : MonoBehaviour
{
    private Animator anim;

    [HideInInspector]
    public GameGenerator chestGenerator;

    public int totalItems;
    public bool guaranteeGoldItem = false;
    bool canHaveLoot = false;

    [HideInInspector]
    public List<GameObject> chestItems;
    [HideInInspector]
    public List<GameObject> potionItems;

    [HideInInspector]
    public List<GameObject> greyItems;
    [HideInInspector]
    public List<GameObject> greenItems;
    [HideInInspector]
    public List<GameObject> blueItems;
    [HideInInspector]
    public List<GameObject> purpleItems;
    [HideInInspector]
    public List<GameObject> goldItems;

    bool opened = false;

    private PhotonView photonView;
    [HideInInspector]
    public int chestIndex;

    private string chestErrorMessage = string.Empty;

    private void Awake()
    {
        // Mesh colliders on the chest and all its children move to the Ignore Raycast layer, so
        // raycasts pass through the chest.
        SetAllMeshCollidersToIgnoreRaycastsLayer(transform);

        opened = false;

        // canHaveLoot is still false here, so outside the tutorial every chest is first moved
        // under the nearest level root, before CheckMyParents decides whether it may hold loot.
        if(!canHaveLoot)
        {
            if (SceneManager.GetActiveScene().name != "Tutorial Island")
            {
                MakeChildOfNearestLevelPrefab();
            }
        }

        anim = GetComponent<Animator>();
        // When the generator is found only by type, photonView stays null, so the RPCs in
        // OnTriggerStay and ReleaseTheItems are skipped.
        GameObject go = GameObject.FindGameObjectWithTag("Game Generator");
        if(!go)
        {
            chestGenerator = FindObjectOfType<GameGenerator>();
        }
        else
        {
            chestGenerator = go.GetComponent<GameGenerator>();
            photonView = go.GetComponent<PhotonView>();
        }

        CheckMyParents(transform);

        if (!chestGenerator || !canHaveLoot)
        {
            return;
        }

        // InitializeChest has to run first because it builds the rarity lists that
        // AssignChestItemsRandomly draws from.
        InitializeChest();
        AssignChestItemsRandomly();
    }

    void ShowErrorMessage(string error)
    {
        // An error is logged only when it differs from the last one, so repeated calls from
        // OnDrawGizmos do not flood the console; CheckMyParents clears the stored message once it
        // succeeds.
        if (error != chestErrorMessage)
        {
            chestErrorMessage = error; // Updates Error Message
            Debug.LogError(error);
            Debug.DebugBreak();
        }
        else if (error == chestErrorMessage)
        {
            Debug.DebugBreak();
        }
    }

    private void SetAllMeshCollidersToIgnoreRaycastsLayer(Transform t)
    {
        // Children are handled before their parent, depth first; objects without a MeshCollider
        // keep their layer.
        for (int i = 0; i < t.childCount; i++)
        {
            SetAllMeshCollidersToIgnoreRaycastsLayer(t.GetChild(i));
        }

        MeshCollider mc = t.gameObject.GetComponent<MeshCollider>();
        if (mc)
        {
            t.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }

    public void MakeChildOfNearestLevelPrefab()
    {
        // If there is no Environment-tagged object, nearestLevel stays null and the chest keeps
        // its current parent.
        GameObject[] levelDesigns = GameObject.FindGameObjectsWithTag("Environment");

        GameObject nearestLevel = null;
        float nearest = Mathf.Infinity;
        for (int i = 0; i < levelDesigns.Length; i++)
        {
            float dist = Vector3.Distance(levelDesigns[i].transform.position, transform.position);
            dist = Mathf.Abs(dist);
            if (dist < nearest)
            {
                nearestLevel = levelDesigns[i];
                nearest = dist;
            }
        }

        if (nearestLevel)
        {
            // The chest goes under the top of the chain of Environment-tagged ancestors, not under
            // the nearest object itself.
            transform.parent = GetHighestParentWithTag(nearestLevel.transform, "Environment");
        }
    }

    private Transform GetHighestParentWithTag(Transform child, string tag)
    {
        // The climb continues only while the parent is also tagged. For A(Environment) >
        // B(untagged) > C(Environment) > D(Environment), starting at D returns C.
        if (child.transform.parent && child.transform.parent.tag == tag)
        {
            return GetHighestParentWithTag(child.transform.parent, tag);
        }
        else
        {
            return child;
        }
    }

    private void OnDrawGizmos()
    {
        CheckMyParents(transform);

        // This runs on every gizmo redraw in the editor. Detaching, setting the scale to one and
        // reattaching makes the world scale one, because changing the parent keeps the world
        // scale.
        if (transform.lossyScale != Vector3.one)
        {
            if (transform.parent)
            {
                Transform temp = transform.parent;
                transform.parent = null;
                transform.localScale = Vector3.one;
                transform.parent = temp;
            }
            else
            {
                transform.localScale = Vector3.one;
            }
        }
    }

    private void CheckMyParents(Transform kid)
    {
        // Walks up the parents until one has a LootRandomizer. Example: Chest > Group >
        // Level(LootRandomizer) fails at Chest, recurses on Group, finds the LootRandomizer and
        // ends with canHaveLoot true. In the tutorial scene both checks are skipped, so
        // canHaveLoot is always set true there.
        if (!kid.parent)
        {
            if (SceneManager.GetActiveScene().name != "Tutorial Island")
            {
                canHaveLoot = false;
                ShowErrorMessage("The " + transform.name + " chest is not a child of a Level Prefab. Please click on this chest in the Hierarchy and drag it on top of your Level Prefab.");
                return;
            }
        }
        else if (kid.parent && !kid.parent.GetComponent<LootRandomizer>())
        {
            if (SceneManager.GetActiveScene().name != "Tutorial Island")
            {
                // A parent with no parent of its own ends the walk without a LootRandomizer; the
                // error names this chest even during recursion.
                if (!kid.parent.parent)
                {
                    canHaveLoot = false;
                    ShowErrorMessage("The " + transform.name + " chest is not a child of a Level Prefab. Please click on this chest in the Hierarchy and drag it on top of your Level Prefab.");
                }
                else
                {
                    CheckMyParents(kid.parent);
                }
                // The recursive call has already set canHaveLoot and the error state, so this call
                // must return before the lines below overwrite them.
                return;
            }
        }
        canHaveLoot = true;
        chestErrorMessage = string.Empty;
    }

    void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            // Another client's networked player in the trigger is ignored, so only the local
            // player opens the chest; offline, every Player counts.
            if (col.gameObject.GetPhotonView() && 
                !col.gameObject.GetPhotonView().IsMine 
                && PhotonNetwork.IsConnected)
            {
                return;
            }

            // opened is not set here; ReleaseTheItems sets it. The RPC is buffered, so players who
            // join later also receive it, and chestIndex names the chest by the number
            // LootRandomizer gave it.
            if (Input.GetKeyDown(KeyCode.E) && !opened)
            {
                anim.SetTrigger("OpenChest");
                if (PhotonNetwork.IsConnected && photonView)
                {
                    Debug.Log("Chest Opened: " + chestIndex);
                    PhotonDebugger.IncrementNumberOfMessages("open chest");
                    photonView.RPC("ChestOpened", RpcTarget.OthersBuffered, chestIndex);
                }
            }
        }
    }

    public void ReleaseTheItems()
    {
        if (opened)
        {
            return;
        }

        // Client
        if (PhotonNetwork.IsConnected && !PhotonNetwork.IsMasterClient)
        {
            // A connected non-master client only plays the animation; the master spawns the
            // network items and then tells it which ones to push.
            anim.SetTrigger("OpenChest");
            opened = true;
            return;
        }
        else
        {
            anim.SetTrigger("OpenChest");
            opened = true;
        }
        int[] viewIDs = new int[chestItems.Count];
        for (int i = 0; i < chestItems.Count; ++i)
        {
            // Items fan out around the chest's forward axis in 45 degree steps: i = 0 to 4 gives
            // -72, -27, 18, 63 and 108 degrees. Each one spawns 1.75 above the chest's origin.
            Vector3 dir = Quaternion.Euler(0, i * 45 - 72, 0) * transform.forward;
            Vector3 posItem = transform.position;
            posItem.y = posItem.y + 1.75f;
            GameObject item = null;

            if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
            {
                string objectLocation = string.Empty;
              
                if(chestItems[i].name.Contains("Potion"))
                {
                    objectLocation = "Potions/";
                }
                else
                {
                    objectLocation = "Wands/";
                }
                // The prefab is loaded by name from a Potions or Wands resources folder, chosen by
                // whether its name contains "Potion"; a scene object belongs to the room, not to
                // the master's player.
                item = PhotonNetwork.InstantiateSceneObject(objectLocation + chestItems[i].name, posItem,
                chestItems[i].transform.rotation, 0);
                viewIDs[i] = item.GetPhotonView().ViewID;
            }
            else if (!PhotonNetwork.IsConnected)
            {
                // Offline the prefab is instantiated directly, and no RPC follows because
                // IsConnected is false.
                item = Instantiate(chestItems[i], posItem, chestItems[i].transform.rotation);
            }


            if (item)
            {
                StartCoroutine(WaitAndForceItemsOut(item.GetComponent<ItemScript>(), dir));
            }
        }
        if (PhotonNetwork.IsConnected && photonView)
        {
            PhotonDebugger.IncrementNumberOfMessages("open chest");
            photonView.RPC("ForceItemsOutOfChest", RpcTarget.OthersBuffered, chestIndex, viewIDs);
        }
    }

    IEnumerator WaitAndForceItemsOut(ItemScript item, Vector3 dir)
    {
        // The wait uses real time, so the push comes half a second after spawning even if the time
        // scale changes; the force of 450 goes along the fan direction.
        yield return new WaitForSecondsRealtime(0.5f);
        item.AddForceToItem(450, dir);
    }

    void InitializeChest()
    {
        // New lists are built each time, so nothing remains from an earlier fill.
        chestItems = new List<GameObject>();
        greyItems = new List<GameObject>();
        greenItems = new List<GameObject>();
        blueItems = new List<GameObject>();
        purpleItems = new List<GameObject>();
        goldItems = new List<GameObject>();

        chestItems.Clear();
        greyItems.Clear();
        greenItems.Clear();
        blueItems.Clear();
        purpleItems.Clear();
        goldItems.Clear();

        AddItemsByRarity();
    }

    void AddItemsByRarity()
    {
        AddWandsByRarity();
        AddPotions();
    }

    void AddWandsByRarity()
    {
        // Entries that are null or lack a WandScript are logged and skipped; a wand with any other
        // rarity lands in no list.
        for(int i = 0; i < chestGenerator.generator.wands.Count; i++)
        {
            if(!chestGenerator.generator.wands[i])
            {
                Debug.LogError("no wand ?");
                continue;
            }
            if (!chestGenerator.generator.wands[i].GetComponent<WandScript>())
            {
                Debug.LogError("no wand script?");
                continue;
            }
            if (chestGenerator.generator.wands[i].GetComponent<WandScript>().wand.rarity == Rarity.Basic)
            {
                greyItems.Add(chestGenerator.generator.wands[i]);
            }
            else if (chestGenerator.generator.wands[i].GetComponent<WandScript>().wand.rarity == Rarity.Normal)
            {
                greenItems.Add(chestGenerator.generator.wands[i]);
            }
            else if (chestGenerator.generator.wands[i].GetComponent<WandScript>().wand.rarity == Rarity.Unique)
            {
                blueItems.Add(chestGenerator.generator.wands[i]);
            }
            else if (chestGenerator.generator.wands[i].GetComponent<WandScript>().wand.rarity == Rarity.Super)
            {
                purpleItems.Add(chestGenerator.generator.wands[i]);
            }
            else if (chestGenerator.generator.wands[i].GetComponent<WandScript>().wand.rarity == Rarity.Extraordinary)
            {
                goldItems.Add(chestGenerator.generator.wands[i]);
            }
        }
    }
    void AddPotions()
    {
        // This is the generator's own list, not a copy; potions are always picked with removeItem
        // false, so this class does not change the shared list.
        potionItems = chestGenerator.potions;
    }

    void AssignChestItemsRandomly()
    {
        // rarities and indexes record each wand pick as its rarity and its position in the list at
        // that moment; potion picks leave their slots at the default.
        int[] rarities = new int[totalItems];
        int[] indexes = new int[totalItems];
        int potionsInChest = 0; // 2 Potions Max in chest
        // The guaranteed gold wand takes slot 0 and the gold list is emptied, so no second gold
        // wand can be drawn.
        if (guaranteeGoldItem == true)
        {
            int goldItemIndex = Random.Range(0, goldItems.Count);
            rarities[0] = (int)Rarity.Extraordinary;
            indexes[0] = goldItemIndex;
            chestItems.Add(goldItems[goldItemIndex]);
            goldItems.Clear();
        }

        while (chestItems.Count != totalItems)
        {
            // Range(0, 4) yields 0 to 3, so each non-grey pick has a one in four chance of
            // becoming a potion until two potions are in. Grey picks never become potions. Potions
            // stay in potionItems, so the same potion can appear twice.
            int addPotion = potionsInChest < 2 ? Random.Range(0, 4) : 0;
            int itemType;
            // Integer Range excludes its upper bound, so the roll is 1 to 95 with a guaranteed
            // gold wand and 1 to 100 otherwise.
            if (guaranteeGoldItem == true)
            {
                itemType = Random.Range(1, 96);
            }
            else
            {
                itemType = Random.Range(1, 101);
            }

            // Rolls map to 1-35 grey, 36-65 green, 66-85 blue, 86-95 purple and 96-100 gold. An
            // empty list passes its roll on to the next non-empty rarity up: a roll of 20 with no
            // grey wands takes a green one. itemType is then reused as the index into the chosen
            // list.
            if (itemType <= 35 && greyItems.Count != 0)
            {
                itemType = Random.Range(0, greyItems.Count);
                rarities[chestItems.Count] = (int)Rarity.Basic;
                indexes[chestItems.Count] = itemType;
                AssignChestItem(Rarity.Basic, itemType);
            }
            else if (itemType <= 65 && greenItems.Count != 0)
            {
                // The potion index follows the bracket: 0 for green, 1 for blue, 2 for purple and
                // 3 for gold.
                if (addPotion == 3)
                {
                    AddItemToChestFromList(ref potionItems, 0, false);
                    potionsInChest++;
                }
                else
                {

                    itemType = Random.Range(0, greenItems.Count);
                    rarities[chestItems.Count] = (int)Rarity.Normal;
                    indexes[chestItems.Count] = itemType;
                    AssignChestItem(Rarity.Normal, itemType);
                }
            }
            else if (itemType <= 85 && blueItems.Count != 0)
            {
                if (addPotion == 3)
                {
                    AddItemToChestFromList(ref potionItems, 1, false);
                    potionsInChest++;
                }
                else
                {

                    itemType = Random.Range(0, blueItems.Count);
                    rarities[chestItems.Count] = (int)Rarity.Unique;
                    indexes[chestItems.Count] = itemType;
                    AssignChestItem(Rarity.Unique, itemType);
                }
            }
            else if (itemType <= 95 && purpleItems.Count != 0)
            {
                if (addPotion == 3)
                {
                    AddItemToChestFromList(ref potionItems, 2, false);
                    potionsInChest++;
                }
                else
                {

                    itemType = Random.Range(0, purpleItems.Count);
                    rarities[chestItems.Count] = (int)Rarity.Super;
                    indexes[chestItems.Count] = itemType;
                    AssignChestItem(Rarity.Super, itemType);
                }
            }
            else if (goldItems.Count != 0)
            {
                if (addPotion == 3)
                {
                    AddItemToChestFromList(ref potionItems, 3, false);
                    potionsInChest++;
                }
                else
                {

                    itemType = Random.Range(0, goldItems.Count);
                    rarities[chestItems.Count] = (int)Rarity.Extraordinary;
                    indexes[chestItems.Count] = itemType;
                    AssignChestItem(Rarity.Extraordinary, itemType);
                }
            }
            else if (greyItems.Count + greenItems.Count + blueItems.Count + purpleItems.Count + goldItems.Count == 0)
            {
                // Leaves the loop when every bucket is empty, so the chest can hold fewer than
                // totalItems. A roll above the buckets that still hold wands is rolled again.
                break;
            }
        }
    }
        

    private void AssignChestItemsRemote(int[] rarities, int[] indexes)
    {
        // Replays the recorded picks in order. Order matters because each pick removes a wand and
        // shifts the indexes of later ones.
        for (int i = 0; i < rarities.Length; ++i)
        {
            AssignChestItem((Rarity)rarities[i], indexes[i]);
        }
    }

    void AssignChestItem(Rarity rarity, int index)
    {
        switch (rarity)
        {
            case Rarity.Basic:
                AddItemToChestFromList(ref greyItems, index, true);
                break;
            case Rarity.Normal:
                AddItemToChestFromList(ref greenItems, index, true);
                break;
            case Rarity.Unique:
                AddItemToChestFromList(ref blueItems, index, true);
                break;
            case Rarity.Super:
                AddItemToChestFromList(ref purpleItems, index, true);
                break;
            case Rarity.Extraordinary:
                AddItemToChestFromList(ref goldItems, index, true);
                break;
        }
    }

    void AddItemToChestFromList(ref List<GameObject> rarityItemsList, int index, bool removeItem)
    {
        // List.Remove drops the first entry equal to the picked object; that is the picked entry
        // unless the same prefab also appears earlier in the list.
        chestItems.Add(rarityItemsList[index]);
        if (removeItem)
        {
            rarityItemsList.Remove(rarityItemsList[index]);
        }
    }

    public void ForceItemsOutOfChest(int[] viewIDs)
    {
        anim.SetTrigger("OpenChest");
        // Only connected non-master clients look up items, because the master and offline players
        // have already pushed their own.
        if (PhotonNetwork.IsConnected && !PhotonNetwork.IsMasterClient)
        {
            for(int i = 0; i < viewIDs.Length; ++i)
            {
                // An ID with no matching view is logged and skipped, and the other items keep
                // their directions.
                PhotonView p = PhotonView.Find(viewIDs[i]);
                if(!p)
                {
                    Debug.Log("Passed an invalid viewID");
                    continue;
                }
                GameObject item = p.gameObject;
                // The same fan formula as in ReleaseTheItems, so each item flies the same way on
                // every client.
                Vector3 dir = Quaternion.Euler(0, i * 45 - 72, 0) * transform.forward;
                StartCoroutine(WaitAndForceItemsOut(item.GetComponent<ItemScript>(), dir));
            }
        }
    }

    [ExecuteInEditMode]
    void OnValidate()
    {
        // Keeps totalItems between 2 and 5 in the inspector: 7 becomes 5 and 0 becomes 2.
        if (totalItems > 5)
        {
            totalItems = 5;
        }
        if (totalItems < 2)
        {
            totalItems = 2;
        }
    }
}
