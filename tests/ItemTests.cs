/*
 * Starts a real-time game after boot and takes one step forward onto the tile that hands out the
 * items, then drives the inventory with keys. Results come from screen lines, the captured log and
 * the inventory's own state: the current scroll's name, the card hand, the shopping and potioning
 * flags and the target potion's letters. Open is the common way in, pressing tab and then right
 * once per tab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The inventory (Inventory): its screen and tabs, pickups from the event tile, using a card and a script item, brewing and throwing a potion.
public class ItemTests : GameTest
{
    readonly GameManager myGame;

    public ItemTests()
    {
        GameStart.Frames(900);
        myGame = Object.FindObjectOfType<GameManager>();
        StartGame();
        // The step forward triggers the pickups whose popup and unread counts the second test
        // reads.
        Type("<up>", "<wait 60>");
    }

    // Opens the inventory and goes right to the given tab (0 potions, 1 ingredients, 2 cards, 3 quests).
    List<string> Open(int _tab)
    {
        Type("<tab>", "<wait 30>");
        for (int i = 0; i < _tab; i++) Type("<right>", "<wait 30>");
        return GameStart.Screen();
    }

    [Fact]
    public void TheMapKeyOpensTheInventoryWhoseTabsAndRowsShowEachItem()
    {
        // The QUESTS tab label already shows while the first tab is open.
        Assert.Contains("tab: QUESTS", Open(0));
        Assert.Contains("headerText: HEAL", GameStart.Screen());
        Assert.Contains("descriptionText: Thrown, it mends the party. (dim)", GameStart.Screen());
        // Two rights reach cards, and one left from there goes back to ingredients.
        Type("<right>", "<wait 30>", "<right>", "<wait 30>");
        Assert.Equal("cards", myGame.myInventory.currentInventoryScroll.inventoryScrollName);
        Assert.Contains("headerText: RAT", GameStart.Screen());
        Type("<down>", "<wait 30>");
        Assert.Contains("headerText: BAT", GameStart.Screen());
        Assert.Contains("descriptionText: BITES FOR TWO (dim)", GameStart.Screen());
        Assert.Contains("itemName: BAT (dim)", GameStart.Screen());
        Type("<up>", "<wait 30>", "<left>", "<wait 30>");
        Assert.Equal("ingredients", myGame.myInventory.currentInventoryScroll.inventoryScrollName);
        Assert.Contains("headerText: HEN", GameStart.Screen());
        Assert.Contains("itemCount: 1", GameStart.Screen());
        Type("<esc>", "<wait 30>");
        // Escape closes it: the shopping flag is off and no tab, row or header line remains.
        Assert.False(myGame.myInventory.isShopping);
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("tab: ") || _l.StartsWith("itemName: ") || _l.StartsWith("headerText: "));
    }

    [Fact]
    public void APickupShowsItsPopupAndStaysNewUntilTheInventoryIsSeen()
    {
        Assert.Contains("collectionText: LANTERN Collected<BR> and HEAL Recipe Collected<BR> and HEN Collected<BR> and LAMB Collected<BR> and 5 SOULS gained!", GameStart.Screen());
        // Before the inventory is opened, the quests tab counts one unread item and the whole
        // inventory counts four.
        Assert.Contains("unreadQUESTS: 1", GameStart.Screen());
        Assert.Contains("unreadAll: 4", GameStart.Screen());
        Assert.Contains("itemNew: NEW", Open(3));
        Assert.Contains("headerText: LANTERN", GameStart.Screen());
        Type("<esc>", "<wait 30>");
        // Leaving after viewing the quests tab removes every unread line, and reopening shows the
        // lantern without the new mark.
        Assert.DoesNotContain(GameStart.Screen(), _l => _l.StartsWith("unread"));
        Type("<tab>", "<wait 30>");
        Assert.Contains("itemName: LANTERN", GameStart.Screen());
        Assert.DoesNotContain("itemNew: NEW", GameStart.Screen());
    }

    [Fact]
    public void EnterTogglesACardInTheDeckAndUsesTheLanternsScript()
    {
        Open(2);
        Assert.Contains("itemName: RAT", GameStart.Screen());
        Assert.Contains("itemUse: REMOVE", GameStart.Screen());
        // The rat starts in the hand, so enter removes it; the bottom text counts cards against
        // the two required.
        Type("<enter>", "<wait 30>");
        Assert.Empty(myGame.myInventory.myCardHand);
        Assert.Contains("itemName: RAT (dim)", GameStart.Screen());
        Assert.Contains("cardBottomText: 0/2 REQUIRED!", GameStart.Screen());
        Type("<enter>", "<wait 30>");
        Assert.Contains("cardBottomText: 1/2 REQUIRED!", GameStart.Screen());
        // Adding the bat makes the hand rat then bat, in the order chosen, and the deck is
        // created.
        Type("<down>", "<wait 30>", "<enter>", "<wait 30>");
        Assert.Equal(new[] { "rat", "bat" }, myGame.myInventory.myCardHand);
        Assert.Contains("cardBottomText: DECK CREATED!", GameStart.Screen());
        // On the next tab, the lantern's use runs the cauldron script and leaves the shopping flag
        // off.
        Type("<right>", "<wait 30>");
        Assert.Contains("itemUse: use", GameStart.Screen());
        Type("<enter>", "<wait 60>");
        Assert.Contains("RUNNING SCRIPT: cauldron", allLog);
        Assert.Contains("THE CAULDRON BUBBLES", allLog);
        Assert.False(myGame.myInventory.isShopping);
    }

    [Fact]
    public void ThePotionStepFillsAPotionByItsIngredientsAndOnlyAFilledOneIsThrownAndHeals()
    {
        // Casting heal before the potion is filled is refused and sets no potion trap.
        Type("heal", "<enter>", "<wait 30>");
        Assert.Contains(allLog, _l => _l.StartsWith("cannot cast potion"));
        Assert.Empty(myGame.allPotionTraps);
        Open(3);
        // Enter on the quests item starts potioning on the potions scroll, with each letter of
        // Heal in the colour that filling later replaces with white.
        Type("<enter>", "<wait 60>");
        Assert.True(myGame.myInventory.isPotioning);
        Assert.Equal("potions", myGame.myInventory.currentInventoryScroll.inventoryScrollName);
        Assert.Contains("itemName: <color=#4c4c4c>H<color=#4c4c4c>e<color=#4c4c4c>a<color=#4c4c4c>l", GameStart.Screen());
        Type("<enter>", "<wait 30>");
        Assert.Contains("headerText: HEN", GameStart.Screen());
        // Confirming HEN reveals h, e and n, yet the potion is still not filled and HEN leaves the
        // list.
        Type("<enter>", "<wait 30>");
        Assert.Equal(new[] { "h", "e", "n" }, myGame.myInventory.targetPotion.allRevealedPotionLetters);
        Assert.Contains("itemLetter: H (dim)", GameStart.Screen());
        Assert.False(myGame.myInventory.HasFilledPotion("heal"));
        Assert.DoesNotContain("itemName: HEN", GameStart.Screen());
        // The next enter fills the potion, turns each letter white and reports the fill.
        Type("<enter>", "<wait 30>");
        Assert.True(myGame.myInventory.HasFilledPotion("heal"));
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("collectionText: ") && _l.Contains("HEAL POTION Filled"));
        Assert.Contains("itemName: <color=#ffffff>H<color=#ffffff>e<color=#ffffff>a<color=#ffffff>l", GameStart.Screen());
        // Down and enter on the row below log that the cauldron cools.
        Type("<down>", "<wait 30>", "<enter>", "<wait 60>");
        Assert.Contains("THE CAULDRON COOLS", allLog);
        CharacterHUD grim = myGame.allCharacterUI[0];
        // Two points of damage leave only G and R, read from the last character of each GRIM line.
        grim.RecieveDamage(2);
        Type("<wait 120>");
        Assert.Equal("GR", string.Concat(GameStart.Screen().Where(_l => _l.StartsWith("GRIM: ")).Select(_l => _l.Last())));
        // The filled potion now casts: name HP returns to 4, one potion trap exists, the popup
        // reports the potion used, and it is no longer filled.
        Type("heal", "<enter>", "<wait 30>");
        Assert.Contains("casting:heal", allLog);
        Assert.Equal(4, grim.nameHP);
        Assert.Equal("GRIM", string.Concat(GameStart.Screen().Where(_l => _l.StartsWith("GRIM: ")).Select(_l => _l.Last())));
        Assert.Single(myGame.allPotionTraps);
        Assert.Contains(GameStart.Screen(), _l => _l.StartsWith("collectionText: ") && _l.Contains("HEAL POTION Used"));
        Assert.False(myGame.myInventory.HasFilledPotion("heal"));
    }
}
