/*
 * Stores a size, style and text, and writes the text and size to an attached TextMesh. Without a
 * TextMesh it calls ThreeDeeText, which is empty.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class TextEffect : MonoBehaviour
{
	public int size;
	public int style;
	public string text;

	public TextEffect()
	{
		size = 10;
		text = string.Empty;
	}

	public virtual void SetText(int mySize, int myStyle, string myText)
	{
		size = mySize;
		style = myStyle;
		text = myText;
		if((TextMesh)GetComponent(typeof(TextMesh)))
			TwoDeeText();
		else
			ThreeDeeText();
	}

	public virtual void TwoDeeText()
	{
		var textMesh = (TextMesh)GetComponent(typeof(TextMesh));
		textMesh.text = text;
		// Size is read in hundredths of a unit, so the default 10 gives a character size of 0.1.
		textMesh.characterSize = UnityBuiltins.parseFloat(size) / 100;
	}

	public virtual void ThreeDeeText(){}
}
