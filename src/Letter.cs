/*
 * Holds one character and shows it on an option tile, optionally paired with a guessed-letter
 * tile. Setting a guessed tile hides the option tile; resetting shows it again and clears the
 * guessed tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class Letter
{
    public char value { get; private set; }
    GameObject GuessedLetter;
    GameObject OptionLetter;
    Text OptionText;
    Text GuessText;
    public Letter(char value, GameObject OptionLetter, GameObject GuessedLetter = null)
    {
        this.value = value;
        this.GuessedLetter = GuessedLetter;
        this.OptionLetter = OptionLetter;
        Init();
    }

    private void Init()
    {
        // The option tile's first child must carry the Text component that shows the character.
        OptionText = OptionLetter.transform.GetChild(0).GetComponent<Text>();
        OptionLetter.SetActive(true);
        OptionText.text = value.ToString();
    }

    public void SetGuessedLetter(GameObject GuessedLetter)
    {
        OptionLetter.SetActive(false);
        this.GuessedLetter = GuessedLetter;
    }

    public void ResetGuessedLetter()
    {
        OptionLetter.SetActive(true);
        GuessedLetter = null;
    }
}
