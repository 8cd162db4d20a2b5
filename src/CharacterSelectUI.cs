/*
 * Builds a character carousel from three kinds of child: a padding child, one CharacterUI per
 * configured character, and a closing padding child. It then wires the CarouselScroll events back
 * to those views. The carousel leaves the two paddings out of its item count, so carousel indices
 * and allCharacterUI indices match. Highlight changes switch the views between Select and
 * Deselect. Selection changes report the character name through OnCharacterChanged and play a
 * switch sound. The player's current character is centered one frame after Start, once the
 * carousel has counted its children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterSelectUI : MonoBehaviour
{
    public System.Action<string> OnCharacterChanged;

    public GameObject charactersContainer;
    public CarouselScroll carouselScroll;
    /// <summary>
    /// Kept in carousel order, so an index from the carousel indexes this list directly.
    /// </summary>
    private List<CharacterUI> allCharacterUI = new List<CharacterUI>();
    private CharacterUI currentSelectedItem;

    void Start()
    {
        // add padding as the first child (this will make the carousel scrollStep-based, rather than free-scrolling)
        SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectPaddingUI", charactersContainer.transform);

        // Stays 0, the first character, when the player's current character is not among the
        // configured ones.
        int forceCharacterSelect = 0;
        foreach (var charEntry in ConfigData.Instance.data.characters)
        {
            // Each card is added after the first padding and before the last one, so sibling order
            // matches list order.
            var item = SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterUI", charactersContainer.transform).GetComponent<CharacterUI>();
            item.Init(charEntry.Key, charEntry.Value);
            item.OnCharacterClick += OnCharacterClick;
            allCharacterUI.Add(item);

            if (charEntry.Key == MetaGame.Instance.character)
            {
                // Count - 1 is the index of the card just added; a match on the third entry gives
                // 2.
                forceCharacterSelect = allCharacterUI.Count - 1;
            }
        }

        // add padding as the last child (this will make the carousel scrollStep-based, rather than free-scrolling)
        SingletonBehaviour<UIManager>.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectPaddingUI", charactersContainer.transform);

        // add carousel callbacks
        carouselScroll.OnHighlightChanged += OnHighlightChanged;
        // These handlers index allCharacterUI with carousel indices, so they must only be attached
        // after the list is complete.
        carouselScroll.OnSelectionChanged += OnSelectionChanged;

        // set initial selected character
        StartCoroutine(ForceCharacterSelect(forceCharacterSelect, true));
    }

    // if current character is not selectable in the carousel, choose a random one
    public void ForceValidRandomCharacter()
    {
        // Collects the carousel index of every character that IsCharacterSelectable allows. The
        // current character is not checked, so each call picks again.
        List<int> selectableIndices = new List<int>();
        for (int i = 0; i < allCharacterUI.Count; i++)
        {
            CharacterUI character = allCharacterUI[i];
            if (MetaGame.Instance.IsCharacterSelectable(character.characterName))
            {
                selectableIndices.Add(i);
            }
        }
        // With no selectable character, nothing is selected and the carousel is left as it is.
        if (selectableIndices.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so any of the Count
            // entries can be picked. SelectItem raises a selection change only when the index
            // differs from the current selection.
            int randomChar = selectableIndices[Random.Range(0, selectableIndices.Count)];
            carouselScroll.SelectItem(randomChar);
        }
    }

    /// <summary>
    /// The one-frame wait lets CarouselScroll's Update set its item count first; before that, the
    /// count is 0 and the target position would be 0. Only the position changes: no
    /// OnSelectionChanged fires, so no sound plays and OnCharacterChanged is not raised.
    /// </summary>
    IEnumerator ForceCharacterSelect(int forceCharacterSelect, bool instantMove)
    {
        yield return null;
        carouselScroll.CenterCarouselOnItem(forceCharacterSelect, instantMove);
    }

    void OnHighlightChanged(int newItem, int lastItem)
    {
        // notify new highlighted item
        if (lastItem != -1)
        {
            // lastItem is -1 on the first highlight or after a carousel Reset, when no card has
            // been selected yet.
            allCharacterUI[lastItem].Deselect();
        }
        // The carousel clamps newItem to 0..numItems-1, and numItems equals the list's count.
        currentSelectedItem = allCharacterUI[newItem];
        currentSelectedItem.Select();
    }

    /// <summary>
    /// Runs on every selection change, including random picks from ForceValidRandomCharacter, so
    /// each one plays the switch sound.
    /// </summary>
    void OnSelectionChanged(int newItem, int lastItem)
    {
        // notify new selected item
        if (OnCharacterChanged != null) OnCharacterChanged.Invoke(allCharacterUI[newItem].characterName);

        // play character sound
        SingletonBehaviour<AudioManager>.Instance.PlaySound(SingletonBehaviour<GameResources>.Instance.GetAudioClip(GameResourceAudioName.sfxDojoBearSwitch));
    }

    void OnCharacterClick(CharacterUI characterUI)
    {
        // Linear search by reference turns the clicked card into its carousel index. A card that
        // is not in the list is ignored.
        for (int i = 0; i < allCharacterUI.Count; i++)
        {
            if (allCharacterUI[i] == characterUI)
            {
                // SelectItem recenters the carousel and raises OnSelectionChanged if the index is
                // new.
                carouselScroll.SelectItem(i);
                break;
            }
        }
    }
}
