// The main scene's items: the inventory screen (its item rows, tabs, header, description and deck count), the pickup popup, the item icons,
// and the few items the jobs use: two cards, a script item (a lantern), a potion (HEAL) with two ingredients (HEN, LAMB), the script the
// lantern runs, whose step brews the potion, and the potion's spell. The start level's event tile gifts the lantern, the potion and its
// ingredients. (The warps tab and its items are the warps' builder's; the potion's letters are the item name letters of the scripts' builder.)
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildItems(GameManager _gm)
    {
        Inventory inventory = _gm.GetComponentInChildren<Inventory>();
        MenuManager menu = _gm.GetComponentInChildren<MenuManager>();
        CryptMaster cm = _gm.myCryptmasterPrefab.GetComponent<CryptMaster>();
        // THE SHOP: rows are instantiated under the item container (shown while shopping or brewing) and scroll between the min and max
        // nodes; the tabs show while the inventory is open.
        inventory.shopContainer = UiObject(inventory.gameObject, "SHOP");
        inventory.shopItemContainerMain = UiObject(inventory.gameObject, "SHOPMAIN");
        inventory.shopItemContainer = UiObject(inventory.shopItemContainerMain, "SHOPITEMS");
        inventory.minNode = UiObject(inventory.gameObject, "MINNODE");
        inventory.minNode.transform.localPosition = new Vector3(0f, 10f, 0f);
        inventory.maxNode = UiObject(inventory.gameObject, "MAXNODE");
        inventory.maxNode.transform.localPosition = new Vector3(0f, -10f, 0f);
        inventory.isShopActive = true;
        inventory.shopIconScale = 1f;
        inventory.maxCalcCount = 2;
        inventory.shopUIContainer = UiObject(inventory.gameObject, "SHOPUI");
        ShopItemContainer row = (ShopItemContainer)Prefab("SHOPITEM", typeof(ShopItemContainer)).GetComponent(typeof(ShopItemContainer));
        row.myName = UiText(row.gameObject, "itemName");
        row.myDescription = UiText(row.gameObject, "itemDescription");
        row.myUseObj = UiObject(row.gameObject, "USE");
        row.myUseText = UiText(row.myUseObj, "itemUse");
        row.myQuantity = UiText(row.gameObject, "itemCount");
        row.cardDamageIcon = UiObject(row.gameObject, "DAMAGE");
        row.cardDamageText = UiText(row.cardDamageIcon, "cardDamage");
        row.messageAlertObj = UiObject(row.gameObject, "NEW");
        UiText(row.messageAlertObj, "itemNew").text = "NEW";
        inventory.itemContainerPrefab = row.gameObject;
        foreach (Inventory.InventoryScroll scroll in inventory.allInventoryScroll)
        {
            scroll.myTabIcon = scroll.tabHeaderObject = UiObject(inventory.shopUIContainer, "TAB_" + scroll.inventoryDisplayName);
            scroll.myTabImage = scroll.myTabIcon.AddComponent<UnityEngine.UI.Image>();
            scroll.tabHeaderText = (TextMeshProUGUI)Child(scroll.myTabIcon, "tab", typeof(TextMeshProUGUI));
            scroll.myMessageCounter.myText = UiText(scroll.myMessageCounter.gameObject, "unread" + scroll.inventoryDisplayName);
            scroll.iconScale = 1f;
        }
        inventory.combinedMessageCounter.myText = UiText(inventory.combinedMessageCounter.gameObject, "unreadAll");
        inventory.ReturnInventoryScroll("potions").collectionContext = "potion";
        inventory.ReturnInventoryScroll("cards").doesDisplayCardToggles = true;
        inventory.ReturnInventoryScroll("ingredients").doesAllowDoubleCollection = true;
        // THE HEADER, DESCRIPTION, DECK COUNT AND PICKUP POPUP
        menu.headerText = UiText(menu.gameObject, "headerText");
        menu.descriptionText = UiText(menu.gameObject, "descriptionText");
        menu.cardBottomPrompt = UiObject(menu.gameObject, "CARDPROMPT");
        menu.cardBottomText = (TextMeshProUGUI)Child(menu.cardBottomPrompt, "cardBottomText", typeof(TextMeshProUGUI));
        menu.collectionContainerParent = UiObject(menu.gameObject, "COLLECTION");
        menu.collectionText = UiText(menu.collectionContainerParent, "collectionText");
        menu.collectionContainerParent.transform.localScale = Vector3.zero;
        while (menu.allIngameMiniJoyHelpers.Count < 9)
        {
            menu.allIngameMiniJoyHelpers.Add((MiniJoypad)Child(menu.gameObject, "INGAMEHINT" + menu.allIngameMiniJoyHelpers.Count, typeof(MiniJoypad)));
        }
        // THE ICONS: a card, a lantern, a potion bottle (thrown as a trap) and an ingredient, found by name.
        CollectableItemIcon card = Icon(cm, "card01");
        card.isCard = true;
        card.cardName = UiText(card.gameObject, "cardName");
        card.cardDesc = UiText(card.gameObject, "cardDesc");
        card.tickboxRend = (Renderer)Child(card.gameObject, "TICKBOX", typeof(MeshRenderer));
        card.tickboxIcon = card.tickboxRend.gameObject;
        card.tagRend = (Renderer)Child(card.gameObject, "TAG", typeof(MeshRenderer));
        card.tagObject = card.tagRend.gameObject;
        Icon(cm, "lantern01");
        CollectableItemIcon potion = Icon(cm, "potion01");
        potion.potionRend = (Renderer)Child(potion.gameObject, "LIQUID", typeof(MeshRenderer));
        Trap thrown = potion.gameObject.AddComponent<Trap>();
        thrown.isPotion = true;
        thrown.myRigid = potion.gameObject.AddComponent<Rigidbody>();
        Icon(cm, "ingredient01");
        // THE ITEMS: cards are the card game's monster cards (named in the language file); the rest are the tabs' own items.
        MiniGameManager cards = _gm.GetComponentInChildren<MiniGameManager>();
        cards.allMonsterCards.Add(new MiniGameManager.MonsterCards { detectionName = "rat", baseDamage = 1 });
        cards.allMonsterCards.Add(new MiniGameManager.MonsterCards { detectionName = "bat", baseDamage = 2 });
        cards.minCardCount = 2;
        inventory.ReturnInventoryScroll("quests").allCollectableItems.Add(new Inventory.CollectableItem
        {
            collectableDetectionName = "lantern", collectableDisplayName = "Lantern", CollectableDescription = "A lamp that lights the way to the cauldron.",
            CollectablePrefabName = "lantern01", isCastable = true, castContext = "use", doesRunScriptOnUse = true, myScript = "cauldron"
        });
        inventory.ReturnInventoryScroll("potions").allCollectableItems.Add(new Inventory.CollectableItem
        {
            collectableDetectionName = "heal", collectableDisplayName = "Heal", CollectableDescription = "Thrown, it mends the party.", CollectablePrefabName = "potion01"
        });
        foreach (string name in new[] { "Hen", "Lamb" })
        {
            inventory.allIngredients.Add(new Inventory.CollectableItem { collectableDetectionName = name.ToLower(), collectableDisplayName = name, CollectablePrefabName = "ingredient01" });
        }
        inventory.ReturnInventoryScroll("ingredients").allCollectableItems.AddRange(inventory.allIngredients);
        _gm.spellManagerPrefab.GetComponent<SpellManager>().allSpells.Add(new SpellManager.SpellStats { spellName = "heal", playerHeal = 2, healsAllPlayers = true });
        // THE CAULDRON: the lantern's script, whose one step opens the potion tab; leaving it goes on to the step that ends the script.
        CryptmasterScript brew = Script(cm, "cauldron", 0f);
        brew.doesSpawnCryptMaster = true;
        brew.progressSucessStep = "done";
        brew.allEventSteps.Add(new CryptmasterScript.EventStep { stepName = "brew", showPotionCreation = true, eventStrings = { "print/THE CAULDRON BUBBLES" } });
        brew.allEventSteps.Add(new CryptmasterScript.EventStep { stepName = "done", closeOnAudioEnd = true, eventStrings = { "print/THE CAULDRON COOLS" } });
        // THE GIFTS: stepping on the event tile gives the lantern, the potion recipe and its two ingredients.
        LevelNode gifts = cm.allLoadableLevels.Find(_l => _l.levelName == "crypt").allLevelNodes.Find(_n => _n.eventStrings.Contains("addsouls/5"));
        foreach (string item in new[] { "lantern", "heal", "hen", "lamb" })
        {
            gifts.eventStrings.Add("giftitem/" + item);
        }
    }

    static CollectableItemIcon Icon(CryptMaster _cm, string _name)
    {
        CollectableItemIcon icon = (CollectableItemIcon)Prefab(_name, typeof(CollectableItemIcon)).GetComponent(typeof(CollectableItemIcon));
        icon.baseScale = icon.currentBaseScale = 1f;
        _cm.allCollectablePrefabs.Add(icon.gameObject);
        return icon;
    }

    // Inventory objects are drawn by the UI camera: their world texts are on the UI layer.
    static GameObject UiObject(GameObject _parent, string _name)
    {
        GameObject g = Child(_parent, _name, typeof(Transform)).gameObject;
        g.layer = UiLayer();
        return g;
    }

    static TextMeshPro UiText(GameObject _parent, string _name)
    {
        TextMeshPro text = (TextMeshPro)Child(_parent, _name, typeof(TextMeshPro));
        text.gameObject.layer = UiLayer();
        return text;
    }

    static int UiLayer()
    {
        return LayerMask.NameToLayer("UI");
    }
}
