/*
 * Sets text on three groups of GUIText elements through static methods that act on the most
 * recently enabled instance. OnEnable registers that instance and clears all three groups, so the
 * setters need an enabled instance. Each setter writes the same string to every element in its
 * array.
 */
using UnityEngine;

public class RoundText : MonoBehaviour {
	
	public GUIText[] guiRoundText;
	public GUIText[] guiRoundSubText1;
	public GUIText[] guiRoundSubText2;
	
	static RoundText roundText;
	
	void OnEnable()
	{
		roundText = this;
		
		SetRoundText(string.Empty);
		SetRoundSubText1(string.Empty);
		SetRoundSubText2(string.Empty);
	}
	
	public static void SetRoundText(string text)
	{
		for (int i = 0; i < roundText.guiRoundText.Length; i++)
		{
			roundText.guiRoundText[i].text = text;
		}
	}
	
	public static void SetRoundSubText1(string text)
	{
		for (int i = 0; i < roundText.guiRoundSubText1.Length; i++)
		{
			roundText.guiRoundSubText1[i].text = text;
		}
	}
	
	public static void SetRoundSubText2(string text)
	{
		for (int i = 0; i < roundText.guiRoundSubText2.Length; i++)
		{
			roundText.guiRoundSubText2[i].text = text;
		}
	}

}
