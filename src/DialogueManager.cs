/*
 * Plays a dialogue script one line at a time. It loads a text asset into parsedText, and two
 * passes then rewrite speaker and sprite lines so each one carries an explicit sprite and a slot
 * number. Update turns keys, the mouse wheel, touch swipes, auto mode and timed pauses into
 * processClick. processClick either finishes the line being typed or calls processLine, which
 * skips blank lines, sends lines starting with "!" to the command handlers, and hands text lines
 * to processText and then output. Stepping backward searches earlier lines for the last
 * background, music, CG, zoom or sprite state and replays it; isPaused, isActionAllowed and
 * isBGPlaying gate input while coroutines fade text, backgrounds and CGs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake stores this object in the static instance field, so the rest of the scene reaches it
/// through DialogueManager.instance.
/// </summary>
public class DialogueManager : MonoBehaviour
{
	private bool isTextWriting
	{
		get
		{
			return this._isTextWriting;
		}
		set
		{
			this._isTextWriting = value;
			// The auto-advance timer restarts only when typing stops, whether the coroutine ran
			// out or finishTextLine cut it short. With autoCD at 2 seconds, auto mode moves on 2
			// seconds after the full line is visible.
			if (!value)
			{
				this.nextAuto = Time.time + this.autoCD;
			}
		}
	}

	public string outputText
	{
		get
		{
			return this._outputText;
		}
		set
		{
			this._outputText = value;
			// Blank or whitespace-only lines are only logged, with the cursor index, and are still
			// typed like any other line.
			if (value.Equals(string.Empty) || value.Equals(" ") || value.Equals(Environment.NewLine) || value.Equals("\n"))
			{
				Debug.Log("EMPTY DIALOGUE LINE: " + this.nextLine);
			}
			this.textBox.text = string.Empty;
			// Per-character delay falls as textSpeed rises. For example, a textSpeed of 0.5 gives
			// 0.1 - 0.05 = 0.05 s per character, so a 20-character line takes about one second.
			this.writeTextOutput(value, 0.1f - Settings.instance().textSpeed * 0.1f);
		}
	}

	public string outputChar
	{
		get
		{
			return this._outputChar;
		}
		set
		{
			this._outputChar = value;
			// The name box is set at once and is not typed out; an empty name clears it for
			// narration lines.
			this.nameBox.text = value;
		}
	}

	private void Awake()
	{
		DialogueManager.instance = this;
	}

	public void StartNewGame()
	{
		// Commands.initializeRus runs before parseFile, because the parser compares every line
		// against Commands fields.
		Commands.initializeRus();
		// Any language other than en loads Text1; only en switches to Text2.
		string scriptName = "Text1";
		if (Settings.instance().currentLanguage == Settings.lang.en)
		{
			scriptName = "Text2";
		}
		this.parseFile("Text/" + scriptName);
		this.calculateScreen();
		// Input is enabled before the first processLine, so the opening line can be followed by
		// clicks at once.
		this.isActionAllowed = true;
		this.isGameStarted = true;
		// With nextLine at its initial -1, this forward step reads index 0 first, running any
		// leading commands before the first text line.
		this.processLine(true);
		this.setButtonsText();
	}

	public void setButtonsText()
	{
		// Only ru gets the Russian labels; every other language falls through to the English ones.
		if (Settings.instance().currentLanguage == Settings.lang.ru)
		{
			this.backButton.text = "НАЗАД";
			this.saveButton.text = "СОХР.";
			this.loadButton.text = "ЗАГР.";
			this.settingsButton.text = "НАСТР.";
			this.autoButton.text = "АВТО";
			return;
		}
		this.backButton.text = "BACK";
		this.saveButton.text = "SAVE";
		this.loadButton.text = "LOAD";
		this.settingsButton.text = "PREFS";
		this.autoButton.text = "AUTO";
	}

	private void Update()
	{
		// swipeX and swipeY are -1, 0 or 1 and are set only on the frame a touch ends, so each
		// swipe fires its action once.
		int swipeX = 0;
		int swipeY = 0;
		if ((Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) && Input.touchCount > 0)
		{
			Touch touch = Input.touches[0];
			if (touch.phase == TouchPhase.Began)
			{
				// touchOrigin marks where the first finger went down; a negative x means no swipe
				// is being tracked.
				this.touchOrigin = touch.position;
			}
			else if (touch.phase == TouchPhase.Ended && this.touchOrigin.x >= 0f)
			{
				Vector2 position = touch.position;
				float deltaX = position.x - this.touchOrigin.x;
				float deltaY = position.y - this.touchOrigin.y;
				// The origin is cleared right away, so a second Ended event without a new Began is
				// ignored.
				this.touchOrigin.x = -1f;
				// A swipe needs more than 50 pixels on either axis, and the larger axis wins. For
				// example, a drag of (80, 30) gives swipeX = 1, and a drag of (-20, 60) gives
				// swipeY = 1.
				if (Mathf.Abs(deltaX) > 50f || Mathf.Abs(deltaY) > 50f)
				{
					if (Mathf.Abs(deltaX) > Mathf.Abs(deltaY))
					{
						swipeX = ((deltaX > 0f) ? 1 : -1);
					}
					else
					{
						swipeY = ((deltaY > 0f) ? 1 : -1);
					}
				}
			}
		}
		if (swipeY == 1)
		{
			this.optionsButtonClick();
		}
		if (swipeX == 1 && !this.isBGPlaying)
		{
			this.outputPanel.SetActive(!this.outputPanel.activeSelf);
		}
		// Several back presses in a row. Each press either finishes a line that is still typing or
		// steps back one line. When each step starts a new typed line, both starting states end
		// two lines back: not typing gives step, finish, step; typing gives finish, step, finish,
		// then the fourth press steps.
		if (swipeX == -1)
		{
			this.backButtonClick();
			this.backButtonClick();
			this.backButtonClick();
			if (!this.isTextWriting)
			{
				this.backButtonClick();
			}
		}
		// The Hide button toggles the text panel, but not during a background transition, which
		// fades that panel itself.
		if (Input.GetButtonDown("Hide") && !this.isBGPlaying)
		{
			this.outputPanel.SetActive(!this.outputPanel.activeSelf);
		}
		// Every advancing input is ignored while a timed pause is running or while a menu has
		// cleared isActionAllowed.
		if (this.isActionAllowed && !this.isPaused)
		{
			// Auto mode advances only after nextAuto has passed and no line is still being typed.
			if (this.isAuto && Time.time >= this.nextAuto && !this.isTextWriting)
			{
				this.processClick(true);
			}
			if (Input.GetButtonDown("Cancel") && this.isGameStarted && !this.isCreditsRolling && !OptionsManager.instance.gameObject.activeSelf)
			{
				this.optionsButtonClick();
			}
			if (Input.GetButtonDown("Next"))
			{
				this.processClick(true);
			}
			// Holding Skip advances at most once every 0.075 seconds, about 13 steps per second.
			if (Input.GetButton("Skip") && Time.time > this.nextSkipTime)
			{
				this.processClick(true);
				this.nextSkipTime = Time.time + 0.075f;
			}
			// Scrolling the wheel up steps backward through the script.
			if (Input.GetAxis("Mouse ScrollWheel") > 0f)
			{
				this.processClick(false);
			}
		}
		// The pause is lifted here, after the input checks, once Time.time passes pausedUntil. It
		// is set by processPause and by changeBackground.
		if (this.isPaused && Time.time > this.pausedUntil)
		{
			this.isPaused = false;
		}
	}

	public void calculateScreen()
	{
		// Compares the screen with a width-to-height ratio of 1.777777. A 1920x1080 screen gives
		// 1080 * 1.777777 ≈ 1919.99 < 1920, so height drives the layout and multyW ≈ 0.99999. A
		// 1024x768 screen takes the other branch, with multyH = 1024 / 1365.33 ≈ 0.75.
		if (Screen.height * 1.777777f < Screen.width)
		{
			this.dialogueCanvas.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
			this.dialogueCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
			this.multyH = 1f;
			this.multyW = Screen.height * 1.777777f / Screen.width;
		}
		else
		{
			this.dialogueCanvas.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
			this.dialogueCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
			this.multyW = 1f;
			this.multyH = Screen.width / (Screen.height * 1.777777f);
		}
		// Only characters that are on stage have an object to resize; the rest are skipped.
		foreach (Character character in this.characters.Values)
		{
			if (this.charactersOnScene.ContainsKey(character))
			{
				this.charactersOnScene[character].GetComponent<CharacterAnimation>().resize();
			}
		}
	}

	public void parseFile(string fileName)
	{
		// If the asset is missing, reading its text throws inside the try below, and the exception
		// is only logged.
		TextAsset textAsset = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
		// Both the line list and the character table are rebuilt from scratch, so parsing a second
		// script leaves nothing from the first.
		this.parsedText.Clear();
		this.characters.Clear();
		try
		{
			using (StringReader stringReader = new StringReader(textAsset.text))
			{
				string line;
				// Each line is trimmed before parsing, so the indentation in the script has no
				// effect on matching.
				while ((line = stringReader.ReadLine()) != null)
				{
					line = line.Trim();
					this.readLine(line);
				}
				stringReader.Close();
			}
		}
		catch (Exception ex)
		{
			Debug.Log("The file could not be read:");
			Debug.Log(ex.Message);
		}
		Debug.Log("Parsing finished");
		// formatText runs even after a read error, on whatever lines were collected.
		this.formatText();
	}

	private void readLine(string line)
	{
		// Every non-empty line is stored with its first character upper-cased, including command
		// lines starting with "!".
		if (!line.Equals(string.Empty))
		{
			line = this.getInUpperCaseFirstSymbol(line);
		}
		// The line is added before any filtering, so parsedText keeps one entry per source line,
		// and nextLine indexes match source order.
		this.parsedText.Add(line);
		if (!line.Contains(":"))
		{
			return;
		}
		// Speaker name: text before the first colon, cut at the first space, then at the first
		// dot. For example, "Abc.Other (sad) ...: hi" yields "Abc".
		string charName = line.Split(':')[0].Split(' ')[0].Trim();
		if (charName.Contains("."))
		{
			charName = charName.Split('.')[0].Trim();
		}
		if (this.characters.ContainsKey(charName))
		{
			return;
		}
		// Only names starting with one of four fixed prefixes become characters; any other "name:"
		// line is logged and treated as narration.
		if (!charName.StartsWith("Дед", StringComparison.InvariantCultureIgnoreCase) && !charName.StartsWith("Я", StringComparison.InvariantCultureIgnoreCase) && !charName.StartsWith("Юля", StringComparison.InvariantCultureIgnoreCase) && !charName.StartsWith("Мама", StringComparison.InvariantCultureIgnoreCase))
		{
			Debug.Log("FAKE char: " + charName);
			Debug.Log(line);
			return;
		}
		this.characters.Add(charName, new Character(charName));
		Debug.Log("New char: " + charName);
		Debug.Log(line);
	}

	private void formatText()
	{
		foreach (string text in this.parsedText.ToList<string>())
		{
			foreach (string charName in this.characters.Keys)
			{
				if (text.Equals(Commands.hide + charName, StringComparison.InvariantCultureIgnoreCase))
				{
					this.characters[charName].stay = false;
				}
				if (text.Equals(Commands.stay + charName, StringComparison.InvariantCultureIgnoreCase))
				{
					this.characters[charName].stay = true;
				}
			}
		}
		Debug.Log("Finish edit");
		// After both passes, a speaker line reads: name, then "(sprite)", then the numberInside
		// slot token, then the colon and the speech.
		this.addNumbers();
		this.addEmotions();
		// Flags are reset after the passes, so playback starts with an empty stage.
		foreach (Character character in this.characters.Values)
		{
			character.stay = false;
			character.onScene = false;
			character.positionOnScene = 0;
		}
	}

	/// <summary>
	/// Gives each line that puts a character on stage a slot number. The dummy objects under
	/// dummyHolder model the stage order, and each character's slot is its dummy's sibling index.
	/// Speaker lines and sprite commands get the slot appended as Commands.numberInside plus the
	/// index. For example, A speaks (slot 0), then B (slot 1); if A is then hidden, A's dummy is
	/// moved away and B's next line gets slot 0.
	/// </summary>
	private void addNumbers()
	{
		// An earlier parse's dummies no longer count.
		while (this.dummyHolder.transform.childCount > 0)
		{
			this.dummyHolder.transform.GetChild(0).SetParent(this.dummyTrash.transform);
		}
		int index = -1;
		// The loop walks a copy, so it can replace entries in parsedText in place; index keeps the
		// two in step because each RemoveAt is paired with an Insert.
		foreach (string text in this.parsedText.ToList<string>())
		{
			try
			{
				// index is incremented before anything can throw, so a failing line does not shift
				// later replacements onto the wrong entry.
				index++;
				if (text.Equals(string.Empty))
				{
					continue;
				}
				// A hide command stamps the slot the character held before it leaves, unless the
				// line already names one.
				if (text.StartsWith(Commands.hide))
				{
					string hiddenName = text.Replace(Commands.hide, string.Empty).Trim();
					hiddenName = this.getInUpperCaseFirstSymbol(hiddenName);
					if (this.dummyCol.ContainsKey(this.characters[hiddenName]))
					{
						if (!text.Contains(Commands.numberInside))
						{
							string numberedLine = text + " " + Commands.numberInside + this.dummyCol[this.characters[hiddenName]].transform.GetSiblingIndex();
							numberedLine = numberedLine.Trim();
							this.parsedText.RemoveAt(index);
							this.parsedText.Insert(index, numberedLine);
						}
						// Reparenting takes effect at once, so the next GetSiblingIndex already
						// sees the shorter list and the later characters move one slot left.
						this.dummyCol[this.characters[hiddenName]].transform.SetParent(this.dummyTrash.transform);
						this.dummyCol.Remove(this.characters[hiddenName]);
					}
				}
				else if (text.Contains(Commands.numberInside))
				{
					// A line that already names a slot moves that character's dummy to that index,
					// or creates one there.
					string header = text.Contains(":") ? text.Split(':')[0] : text;
					string[] commandParts = header.Split(new char[]
					{
						'*'
					});
					int position = 0;
					string key = string.Empty;
					foreach (string commandPart in commandParts)
					{
						// Splitting on '*' removes the star, so it is put back before the prefix
						// is compared with numberInside.
						if (("*" + commandPart).StartsWith(Commands.numberInside))
						{
							// The slot is the text after the first dot of the token. For example,
							// a token of numberInside followed by "2" gives position 2.
							position = Convert.ToInt32(commandPart.Split(new char[]
							{
								'.'
							})[1].Trim());
						}
					}
					if (text.StartsWith(Commands.sprite))
					{
						string spriteName = text.Replace(Commands.sprite, string.Empty).Trim();
						spriteName = spriteName.Split(new char[]
						{
							'.'
						})[0];
						spriteName = this.getInUpperCaseFirstSymbol(spriteName);
						key = spriteName;
					}
					foreach (Character character in this.characters.Values)
					{
						if (text.StartsWith(character.name))
						{
							key = character.name;
						}
					}
					// If neither the sprite name nor a speaker prefix matched, key stays empty,
					// the lookup throws, and the catch below logs the line.
					if (this.dummyCol.ContainsKey(this.characters[key]))
					{
						this.dummyCol[this.characters[key]].transform.SetSiblingIndex(position);
					}
					else
					{
						GameObject dummy = new GameObject();
						dummy.transform.SetParent(this.dummyHolder.transform);
						dummy.transform.SetSiblingIndex(position);
						this.dummyCol.Add(this.characters[key], dummy);
					}
				}
				else if (text.StartsWith(Commands.sprite))
				{
					string spriteName = text.Replace(Commands.sprite, string.Empty).Trim();
					spriteName = spriteName.Split(new char[]
					{
						'.'
					})[0];
					spriteName = this.getInUpperCaseFirstSymbol(spriteName);
					Character spriteCharacter = this.characters[spriteName];
					if (!this.dummyCol.ContainsKey(spriteCharacter))
					{
						GameObject dummy = new GameObject();
						dummy.transform.SetParent(this.dummyHolder.transform);
						this.dummyCol.Add(spriteCharacter, dummy);
					}
					string numberedLine = text + " " + Commands.numberInside + this.dummyCol[spriteCharacter].transform.GetSiblingIndex();
					numberedLine = numberedLine.Trim();
					this.parsedText.RemoveAt(index);
					this.parsedText.Insert(index, numberedLine);
				}
				else
				{
					// A speaker line gets its slot token inserted before the first colon; every
					// colon after that is restored, so speech that contains colons survives.
					foreach (Character speaker in this.characters.Values)
					{
						if (text.StartsWith(speaker.name) && text.Contains(":"))
						{
							string[] parts = text.Split(':');
							// A speaker line whose header has hideInside takes the character off
							// the slot list and gets no number.
							if (parts[0].Contains(Commands.hideInside))
							{
								if (this.dummyCol.ContainsKey(speaker))
								{
									this.dummyCol[speaker].transform.SetParent(this.dummyTrash.transform);
									this.dummyCol.Remove(speaker);
								}
								break;
							}
							if (!this.dummyCol.ContainsKey(speaker))
							{
								GameObject dummy = new GameObject();
								dummy.transform.SetParent(this.dummyHolder.transform);
								this.dummyCol.Add(speaker, dummy);
							}
							string numberedLine = parts[0] + " " + Commands.numberInside + this.dummyCol[speaker].transform.GetSiblingIndex();
							for (int k = 1; k < parts.Length; k++)
							{
								numberedLine = numberedLine + ":" + parts[k];
							}
							numberedLine = numberedLine.Trim();
							this.parsedText.RemoveAt(index);
							this.parsedText.Insert(index, numberedLine);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				Debug.Log(text);
				Debug.Log("NEXT LINE:");
				for (int l = 0; l < 10 && index + l < this.parsedText.Count; l++)
				{
					Debug.Log(this.parsedText[index + l]);
				}
			}
		}
	}

	/// <summary>
	/// Makes every speaker line carry an explicit sprite by tracking each character's current
	/// sprite through the script. A bracketed sprite or a sprite command updates it, and a speaker
	/// line without brackets gets the current one inserted. Backward steps rely on this, because
	/// they can rebuild a sprite from one earlier line.
	/// </summary>
	private void addEmotions()
	{
		int index = -1;
		foreach (string text in this.parsedText.ToList<string>())
		{
			index++;
			if (!text.Equals(string.Empty))
			{
				if (text.StartsWith("!") && text.StartsWith(Commands.sprite))
				{
					// A sprite command has the form keyword.name.sprite, with any '*' options cut
					// off first, so parts[1] is the name and parts[2] the sprite.
					string[] parts = text.Contains("*") ? text.Split(new char[]
					{
						'*'
					})[0].Split('.') : text.Split('.');
					string charName = this.getInUpperCaseFirstSymbol(parts[1]);
					foreach (Character character in this.characters.Values)
					{
						if (character.name.Equals(charName, StringComparison.InvariantCultureIgnoreCase))
						{
							character.sprite = parts[2].Trim();
							break;
						}
					}
				}
				foreach (Character speaker in this.characters.Values)
				{
					if (text.StartsWith(speaker.name) && text.Contains(":"))
					{
						string charSprite = string.Empty;
						if (text.Contains("("))
						{
							// The text between the first "(" and the first ")" becomes the current
							// sprite, lower-cased.
							string spriteText = text.Substring(text.IndexOf("(") + 1, text.IndexOf(")") - text.IndexOf("(") - 1);
							charSprite = spriteText.ToLower().Trim();
							speaker.sprite = charSprite;
						}
						else
						{
							// Inserts the remembered sprite after the first word. For example,
							// "Abc <slot>1: Hi" with current sprite "calm" becomes "Abc (calm)
							// <slot>1: Hi".
							string[] words = text.Split(new char[]
							{
								' '
							});
							string newLine = words[0] + " (" + speaker.sprite + ")";
							for (int i = 1; i < words.Length; i++)
							{
								newLine = newLine + " " + words[i];
							}
							newLine = newLine.Trim();
							this.parsedText.RemoveAt(index);
							this.parsedText.Insert(index, newLine);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows one parsed line: it starts typing the text, sets the shown name, then applies the
	/// command tokens and the sprite to the named character.
	/// </summary>
	private void output(string text = "", string name = "", string displayName = "", string sprite = "", string command = "")
	{
		this.outputText = text;
		string shownName = displayName;
		// Display names only: in ru one script name is replaced, and in any other language five
		// names are replaced. name, which keys characters, stays unchanged.
		if (Settings.instance().currentLanguage == Settings.lang.ru)
		{
			if (shownName.Equals("Я", StringComparison.InvariantCultureIgnoreCase))
			{
				shownName = "Андрей";
			}
		}
		else
		{
			if (shownName.Equals("Я", StringComparison.InvariantCultureIgnoreCase))
			{
				shownName = "Andrew";
			}
			if (shownName.Equals("Мама", StringComparison.InvariantCultureIgnoreCase))
			{
				shownName = "Mom";
			}
			if (shownName.Equals("Юля", StringComparison.InvariantCultureIgnoreCase))
			{
				shownName = "Julia";
			}
			if (shownName.Equals("Дед", StringComparison.InvariantCultureIgnoreCase))
			{
				shownName = "Nicolas";
			}
			if (shownName.Equals("Девушка", StringComparison.InvariantCultureIgnoreCase))
			{
				shownName = "Girl";
			}
		}
		this.outputChar = shownName;
		int position = -1;
		// command holds the '*' tokens from the line header. A hideInside token hides the speaker
		// and ends the call, and a numberInside token sets the slot.
		if (!command.Equals(string.Empty))
		{
			string[] commandParts = command.Split(new char[]
			{
				'*'
			});
			foreach (string commandPart in commandParts)
			{
				// Substring(1) drops the leading '*' that splitting on '*' has already removed.
				if (commandPart.Contains(Commands.hideInside.Substring(1)))
				{
					this.characters[name].hideCharacter();
					return;
				}
				if (commandPart.Contains(Commands.numberInside.Substring(1)))
				{
					position = Convert.ToInt32(commandPart.Split(new char[]
					{
						'.'
					})[1].Trim());
				}
			}
		}
		// A character who is not on stage is created here with the sprite and slot, and that
		// already applies the sprite, so the call returns.
		if (!name.Equals(string.Empty) && !this.charactersOnScene.ContainsKey(this.characters[name]))
		{
			this.createCharacterOnScene(name, sprite, position);
			return;
		}
		// A character already on stage only changes sprite when the line names one; otherwise it
		// keeps its current sprite.
		if (!sprite.Equals(string.Empty))
		{
			this.characters[name].changeSprite(sprite, position);
		}
	}

	/// <summary>
	/// Spawns the stage object for a registered character, links the two both ways, and counts it
	/// in CharacterManager. The name must be a key of characters, or the lookup throws.
	/// </summary>
	public void createCharacterOnScene(string name, string sprite, int position = -1)
	{
		GameObject characterObject = UnityEngine.Object.Instantiate<GameObject>(this.characterPrefab);
		characterObject.name = name;
		Character character = this.characters[name];
		character.onScene = true;
		this.charactersOnScene.Add(character, characterObject);
		characterObject.GetComponent<CharacterAnimation>().character = character;
		characterObject.transform.SetParent(this.characterPanel.transform);
		// SetParent keeps world scale by default, so the local scale is reset to one under the
		// panel.
		characterObject.transform.localScale = Vector3.one;
		CharacterManager.instance.numberOfCharactersOnScene++;
		// An empty sprite falls back to a fixed default sprite name.
		if (sprite.Equals(string.Empty))
		{
			sprite = "нейтрал";
		}
		character.changeSprite(sprite, position);
		// Effects that were requested while the character was off stage (shake, zoom) are queued
		// in playOnCreate. They run now, in order, and the queue is emptied so they run only once.
		if (character.playOnCreate.Count > 0)
		{
			foreach (Action action in character.playOnCreate)
			{
				action();
			}
			character.playOnCreate.Clear();
		}
	}

	public string getInUpperCaseFirstSymbol(string text)
	{
		try
		{
			// Upper-cases the first character, then trims. An empty string throws on text[0] and
			// is returned unchanged; " abc" returns "abc", because the space was the character
			// upper-cased.
			return (char.ToUpper(text[0]) + text.Substring(1)).Trim();
		}
		catch (Exception ex)
		{
			Debug.Log(ex.Message);
			Debug.Log(text);
			return text;
		}
	}

	/// <summary>
	/// The first press on a line still being typed only completes it; the next press moves on.
	/// </summary>
	public void processClick(bool next = true)
	{
		// Any advance brings back a text panel hidden by Hide or a swipe, except during a
		// background transition.
		if (!this.outputPanel.activeSelf && !this.isBGPlaying)
		{
			this.outputPanel.SetActive(true);
		}
		if (this.isTextWriting)
		{
			this.finishTextLine();
			return;
		}
		if (!this.isPaused && this.isActionAllowed && !this.isCreditsRolling)
		{
			this.processLine(next);
		}
	}

	/// <summary>
	/// Moves the cursor nextLine one step. Going forward, it runs each "!" command and skips blank
	/// lines until it reaches a text line. Going backward, it first undoes the current speaker
	/// state with processBackShow, then undoes commands on the way up. It calls itself once per
	/// skipped line, so a long run of commands adds one stack frame per line.
	/// </summary>
	public void processLine(bool next = true)
	{
		// Pulls the cursor back in range if it sits past the end, for example after a shorter
		// script has been loaded.
		if (this.parsedText.Count <= this.nextLine)
		{
			this.nextLine--;
		}
		if (!next)
		{
			// Backward steps are refused below index 7 and from index 3343 on.
			if (this.nextLine < 7 || this.nextLine >= 3343)
			{
				return;
			}
			try
			{
				this.processBackShow(this.parsedText[this.nextLine].Trim());
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
				return;
			}
		}
		this.nextLine = (next ? (this.nextLine + 1) : (this.nextLine - 1));
		// Only an overshoot of two or more is pulled back. With Count 10 and nextLine 9, the
		// forward step makes it 10, the read below throws, and the final credits show.
		if (this.parsedText.Count < this.nextLine)
		{
			this.nextLine--;
		}
		string text = string.Empty;
		try
		{
			text = this.parsedText[this.nextLine].Trim();
		}
		catch (Exception ex)
		{
			Debug.Log(ex.Message);
			CreditsCanvas.instance.showFinal();
			this.isCreditsRolling = true;
			return;
		}
		if (next)
		{
			// Reaching index 3342 going forward starts the in-game credits and blocks clicks, and
			// that line is still processed below.
			if (this.nextLine == 3342)
			{
				this.isCreditsRolling = true;
				CreditsCanvas.instance.showIngameCredits();
			}
			if (text.Equals(string.Empty))
			{
				this.processLine(true);
				return;
			}
			if (text.StartsWith("!"))
			{
				this.processFunction(text);
				this.processLine(true);
				return;
			}
		}
		else
		{
			if (text.Equals(string.Empty))
			{
				this.processLine(false);
				return;
			}
			if (text.StartsWith("!"))
			{
				this.processFunctionBackwards(text);
				this.processLine(false);
				return;
			}
		}
		// Pauses, sounds and shakes directly above the target line are replayed before it is
		// shown, because they leave no state that a search could restore.
		if (!next)
		{
			this.checkForPrevOneTimeFunctions();
		}
		// This call comes last, so the target line's text and name win over anything the backward
		// replays put in the boxes.
		this.processText(text);
	}

	/// <summary>
	/// Shows the first text line at or after nextLine fully, with no typing, and runs none of the
	/// skipped commands; nextLine itself is not moved. It throws if no text line follows.
	/// </summary>
	public void loadLine()
	{
		int index = this.nextLine;
		while (this.parsedText[index].StartsWith("!", StringComparison.InvariantCultureIgnoreCase) || this.parsedText[index].Equals(string.Empty))
		{
			index++;
		}
		this.processText(this.parsedText[index]);
		this.finishTextLine();
	}

	/// <summary>
	/// Splits a text line into speaker, sprite, command tokens and speech, and passes them to
	/// output. Lines with no colon, or whose first word is not one of the four name prefixes, are
	/// shown whole as narration.
	/// </summary>
	private void processText(string line)
	{
		if (line.Contains(":"))
		{
			string charSprite = string.Empty;
			if (line.Contains("("))
			{
				// For example, "Abc (Happy) <slot>1: Hi: there" gives the sprite "happy", the
				// command built from the '*' tokens, the name "Abc" and the speech "Hi: there".
				string spriteText = line.Substring(line.IndexOf("(") + 1, line.IndexOf(")") - line.IndexOf("(") - 1);
				charSprite = spriteText.ToLower().Trim();
			}
			string[] parts = line.Split(new char[]
			{
				':'
			});
			string command = string.Empty;
			// Every '*' token in the header is rejoined with its star and lower-cased, so output
			// sees something like "*tokenA*tokenB".
			if (parts[0].Contains("*"))
			{
				string[] commandParts = parts[0].Split(new char[]
				{
					'*'
				});
				for (int i = 1; i < commandParts.Length; i++)
				{
					command = command + "*" + commandParts[i];
				}
				command = command.ToLower().Trim();
			}
			string charName = parts[0].Split(new char[]
			{
				' '
			})[0].Trim();
			if (charName.StartsWith("Дед", StringComparison.InvariantCultureIgnoreCase) || charName.StartsWith("Я", StringComparison.InvariantCultureIgnoreCase) || charName.StartsWith("Юля", StringComparison.InvariantCultureIgnoreCase) || charName.StartsWith("Мама", StringComparison.InvariantCultureIgnoreCase))
			{
				string displayName = charName;
				// "Abc.Other" uses Abc for the character and its sprites, but shows "Other" in the
				// name box.
				if (charName.Contains("."))
				{
					string[] nameParts = charName.Split(new char[]
					{
						'.'
					});
					charName = nameParts[0].Trim();
					displayName = charName;
					if (nameParts.Length > 1)
					{
						displayName = nameParts[1].Trim();
					}
				}
				string dialogue = string.Empty;
				// Rejoins every part after the first colon and then drops the leading ':', so
				// colons inside the speech are kept.
				for (int j = 1; j < parts.Length; j++)
				{
					dialogue = dialogue + ":" + parts[j];
				}
				dialogue = dialogue.Substring(1);
				dialogue = dialogue.Trim();
				this.output(dialogue, charName, displayName, charSprite, command);
				return;
			}
			this.output(line, string.Empty, string.Empty, string.Empty, string.Empty);
			return;
		}
		else
		{
			this.output(line, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}

	/// <summary>
	/// Undoes one command while stepping backward. Only the keyword before the first dot is
	/// lower-cased, so arguments such as file names keep their case.
	/// </summary>
	private void processFunctionBackwards(string line)
	{
		if (line.Contains("."))
		{
			string[] parts = line.Split(new char[]
			{
				'.'
			});
			line = parts[0].ToLower();
			for (int i = 1; i < parts.Length; i++)
			{
				line = line + "." + parts[i];
			}
			line = line.Trim();
		}
		if (line.StartsWith(Commands.cg))
		{
			this.processBackCG();
			return;
		}
		if (line.StartsWith(Commands.hideCg))
		{
			this.processBackHideCG();
			return;
		}
		if (line.StartsWith(Commands.bg))
		{
			this.processBackBG();
			return;
		}
		if (line.StartsWith(Commands.music))
		{
			this.processBackMusic();
			return;
		}
		if (line.StartsWith(Commands.hide))
		{
			this.processBackHide(line);
			return;
		}
		// A sprite command is undone the same way as a hide: by re-applying that character's
		// previous on-stage state.
		if (line.StartsWith(Commands.sprite))
		{
			this.processBackHide(line);
			return;
		}
		// stay and sound leave nothing to undo; pauses, sounds and shakes are replayed by
		// checkForPrevOneTimeFunctions instead.
		if (line.StartsWith(Commands.stay))
		{
			return;
		}
		if (line.StartsWith(Commands.sound))
		{
			return;
		}
		if (line.StartsWith(Commands.zoom))
		{
			this.processBackZoom(line);
			return;
		}
		Debug.Log("Unknown backwards command: " + line);
	}

	/// <summary>
	/// Runs before a backward step. For each character on scene it looks back up to 30 lines for
	/// that character's last speaker line and restores the sprite if it differs. Then, for the
	/// speaker of the line being left, it searches back within a budget of 10 text lines for that
	/// speaker's earlier line, or a hide of that speaker, and re-applies it. If none is found, the
	/// character is hidden.
	/// </summary>
	private void processBackShow(string line)
	{
		if (line.Equals(string.Empty) || line.StartsWith("!") || !line.Contains(":"))
		{
			return;
		}
		foreach (KeyValuePair<Character, GameObject> keyValuePair in this.charactersOnScene)
		{
			int startLine = this.nextLine;
			int offset = 0;
			int remaining = 30;
			while (remaining > 0)
			{
				offset++;
				remaining--;
				int lineIndex = startLine - offset;
				// The earlier lines carry explicit "(sprite)" text from addEmotions, so one match
				// is enough to restore a sprite. The search stops at the first line this character
				// speaks, even when the sprite already matches.
				if (lineIndex >= 0 && this.parsedText[lineIndex].StartsWith(keyValuePair.Key.name) && this.parsedText[lineIndex].Contains(":"))
				{
					string newSprite = string.Empty;
					if (this.parsedText[lineIndex].Contains("("))
					{
						string spriteText = this.parsedText[lineIndex].Substring(this.parsedText[lineIndex].IndexOf("(") + 1, this.parsedText[lineIndex].IndexOf(")") - this.parsedText[lineIndex].IndexOf("(") - 1);
						newSprite = spriteText.ToLower().Trim();
					}
					if (!newSprite.Equals(keyValuePair.Key.sprite))
					{
						Debug.Log(string.Concat(new string[]
						{
							"char: ",
							keyValuePair.Key.name,
							" current sprite: ",
							keyValuePair.Key.sprite,
							" new sprite: ",
							newSprite
						}));
						keyValuePair.Key.changeSprite(newSprite, -1);
						break;
					}
					break;
				}
			}
		}
		string[] words = line.Split(new char[]
		{
			' '
		});
		// The speaker of the line being left, with any ".Other" display part removed.
		string charName = this.getInUpperCaseFirstSymbol(words[0]);
		if (charName.Contains("."))
		{
			charName = charName.Split(new char[]
			{
				'.'
			})[0];
		}
		int searchStart = this.nextLine;
		int steps = 0;
		int budget = 10;
		while (budget > 0)
		{
			steps++;
			int lineIndex = searchStart - steps;
			if (lineIndex < 0)
			{
				this.characters[charName].hideCharacter();
				break;
			}
			// Only text lines use up the budget.
			if (!this.parsedText[lineIndex].Equals(string.Empty) && !this.parsedText[lineIndex].StartsWith("!"))
			{
				budget--;
			}
			// The first earlier line that starts with the speaker's name wins. If it hides the
			// speaker, the character is hidden; otherwise that line is replayed through
			// processText.
			if (this.parsedText[lineIndex].ToLower().StartsWith(charName.ToLower()))
			{
				if (this.parsedText[lineIndex].Contains(Commands.hideInside))
				{
					this.characters[charName].hideCharacter();
					return;
				}
				this.processText(this.parsedText[lineIndex].Trim());
				return;
			}
			else if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.hide))
			{
				Debug.Log(this.parsedText[lineIndex]);
				string[] commandParts = this.parsedText[lineIndex].Split(new char[]
				{
					'*'
				});
				string[] nameParts = commandParts[0].Split(new char[]
				{
					'.'
				});
				string hiddenName = this.getInUpperCaseFirstSymbol(nameParts[1]);
				Debug.Log(hiddenName);
				if (hiddenName.Equals(charName, StringComparison.InvariantCultureIgnoreCase) && this.characters.ContainsKey(hiddenName))
				{
					this.characters[hiddenName].hideCharacter();
					return;
				}
			}
		}
		// The budget of 10 text lines ran out with no match, so the speaker is taken off stage.
		this.characters[charName].hideCharacter();
	}

	/// <summary>
	/// Undoing a hide or sprite command: walks back to the character's last speaker line or
	/// matching sprite command and re-applies it. Stops early if an earlier hide of that
	/// character is found, and logs if the start of the script is reached.
	/// </summary>
	private void processBackHide(string line)
	{
		string[] commandParts = line.Split(new char[]
		{
			'*'
		});
		string[] nameParts = commandParts[0].Split(new char[]
		{
			'.'
		});
		// The name sits between the first dot and any '*' option. For example, "keyword.abc *opt"
		// gives "Abc".
		string charName = this.getInUpperCaseFirstSymbol(nameParts[1]);
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO CHARCTER BACKWARDS FOUND " + charName);
				return;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty))
			{
				if (this.parsedText[lineIndex].StartsWith(charName))
				{
					Debug.Log("NEW SPRITE22");
					Debug.Log(this.parsedText[lineIndex]);
					// Replaying through processText also retypes that old line, but processLine
					// shows the target line afterwards and overwrites it.
					this.processText(this.parsedText[lineIndex]);
					found = true;
				}
				else
				{
					// A sprite command counts only when its name part matches this character,
					// case-insensitively.
					if (this.parsedText[lineIndex].StartsWith("!") && this.parsedText[lineIndex].StartsWith(Commands.sprite))
					{
						Debug.Log("NEW SPRITE");
						Debug.Log(this.parsedText[lineIndex]);
						string[] spriteParts = this.parsedText[lineIndex].Split(new char[]
						{
							'.'
						});
						string spriteChar = this.getInUpperCaseFirstSymbol(spriteParts[1]);
						if (charName.Equals(spriteChar, StringComparison.InvariantCultureIgnoreCase))
						{
							this.processSprite(this.parsedText[lineIndex]);
							found = true;
							break;
						}
					}
					if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.hide))
					{
						Debug.Log(this.parsedText[lineIndex]);
						string[] hideParts = this.parsedText[lineIndex].Split(new char[]
						{
							'*'
						});
						string[] hideNameParts = hideParts[0].Split(new char[]
						{
							'.'
						});
						string hiddenName = this.getInUpperCaseFirstSymbol(hideNameParts[1]);
						Debug.Log(hiddenName);
						if (hiddenName.Equals(charName, StringComparison.InvariantCultureIgnoreCase) && this.characters.ContainsKey(hiddenName))
						{
							this.characters[hiddenName].hideCharacter();
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Undoing a CG command brings back the nearest earlier CG, or clears the CG if a hide command
	/// or the script start comes first.
	/// </summary>
	private void processBackCG()
	{
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO CG BACKWARDS FOUND");
				this.changeCG(string.Empty, false, 1f);
				return;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty))
			{
				if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.cg))
				{
					this.processCG(this.parsedText[lineIndex]);
					return;
				}
				if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.hideCg))
				{
					this.changeCG(string.Empty, false, 1f);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Undoing a CG hide re-shows the nearest earlier CG; if none exists, nothing changes.
	/// </summary>
	private void processBackHideCG()
	{
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO HIDECG BACKWARDS FOUND");
				return;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty) && this.parsedText[lineIndex].ToLower().StartsWith(Commands.cg))
			{
				this.processCG(this.parsedText[lineIndex]);
				return;
			}
		}
	}

	/// <summary>
	/// Restores the nearest earlier background; if there is none, the current one stays.
	/// </summary>
	private void processBackBG()
	{
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO BG BACKWARDS FOUND");
				return;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty) && this.parsedText[lineIndex].ToLower().StartsWith(Commands.bg))
			{
				this.processBG(this.parsedText[lineIndex]);
				return;
			}
		}
	}

	/// <summary>
	/// Restores the nearest earlier music track; with none, the current music keeps playing.
	/// </summary>
	private void processBackMusic()
	{
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO MUSIC BACKWARDS FOUND");
				return;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty) && this.parsedText[lineIndex].ToLower().StartsWith(Commands.music))
			{
				this.processMusic(this.parsedText[lineIndex]);
				return;
			}
		}
	}

	/// <summary>
	/// Restores the zoom that the nearest earlier zoom command for this character set, with mode
	/// "1" meaning zoomOut and anything else zoomIn. With no earlier one it zooms out. If the
	/// character is off stage, the dictionary lookup throws and the call is queued in playOnCreate.
	/// </summary>
	private void processBackZoom(string line)
	{
		bool found = false;
		int lineIndex = this.nextLine;
		string charName = line.Split(new char[]
		{
			'.'
		})[1];
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO ZOOM BACKWARDS FOUND");
				try
				{
					this.charactersOnScene[this.characters[charName]].GetComponent<CharacterAnimation>().zoomOut(true);
				}
				catch (Exception)
				{
					this.characters[charName].playOnCreate.Add(delegate()
					{
						this.charactersOnScene[this.characters[charName]].GetComponent<CharacterAnimation>().zoomOut(true);
					});
				}
				break;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty) && this.parsedText[lineIndex].ToLower().StartsWith(Commands.zoom))
			{
				string zoomName = this.parsedText[lineIndex].Split(new char[]
				{
					'.'
				})[1];
				string mode = this.parsedText[lineIndex].Split(new char[]
				{
					'.'
				})[2];
				// Zoom commands for other characters are passed over; the name match ignores case.
				if (zoomName.Equals(charName, StringComparison.InvariantCultureIgnoreCase))
				{
					try
					{
						if (mode.Equals("1"))
						{
							this.charactersOnScene[this.characters[zoomName]].GetComponent<CharacterAnimation>().zoomOut(true);
						}
						else
						{
							this.charactersOnScene[this.characters[zoomName]].GetComponent<CharacterAnimation>().zoomIn(true);
						}
					}
					catch (Exception)
					{
						if (mode.Equals("1"))
						{
							this.characters[zoomName].playOnCreate.Add(delegate()
							{
								this.charactersOnScene[this.characters[zoomName]].GetComponent<CharacterAnimation>().zoomOut(false);
							});
						}
						else
						{
							this.characters[zoomName].playOnCreate.Add(delegate()
							{
								this.charactersOnScene[this.characters[zoomName]].GetComponent<CharacterAnimation>().zoomIn(false);
							});
						}
					}
					break;
				}
			}
		}
	}

	private void checkForPrevSound()
	{
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO SOUND BACKWARDS FOUND");
				break;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty))
			{
				if (this.parsedText[lineIndex].StartsWith("!"))
				{
					if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.sound))
					{
						this.processSound(this.parsedText[lineIndex]);
						break;
					}
				}
				else
				{
					break;
				}
			}
		}
	}

	private void checkForPrevShake()
	{
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO SHAKE BACKWARDS FOUND");
				break;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty))
			{
				if (this.parsedText[lineIndex].StartsWith("!"))
				{
					if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.shakeHor))
					{
						this.processShakeHor(this.parsedText[lineIndex]);
						break;
					}
					if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.shakeVert))
					{
						this.processShakeVert(this.parsedText[lineIndex]);
						break;
					}
				}
				else
				{
					break;
				}
			}
		}
	}

	private void checkForPrevPause()
	{
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO PAUSE BACKWARDS FOUND");
				break;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty))
			{
				if (this.parsedText[lineIndex].StartsWith("!"))
				{
					if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.pause))
					{
						this.processPause(this.parsedText[lineIndex]);
						break;
					}
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Replays every pause, sound and shake in the block of commands directly above nextLine,
	/// nearest first, and stops at the first text line. Blank lines inside the block are passed
	/// over.
	/// </summary>
	private void checkForPrevOneTimeFunctions()
	{
		bool found = false;
		int lineIndex = this.nextLine;
		while (!found)
		{
			lineIndex--;
			if (lineIndex < 0)
			{
				Debug.Log("NO ONE TIME FUNC BACKWARDS FOUND");
				break;
			}
			if (!this.parsedText[lineIndex].Equals(string.Empty))
			{
				if (this.parsedText[lineIndex].StartsWith("!"))
				{
					if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.pause))
					{
						this.processPause(this.parsedText[lineIndex]);
					}
					else if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.sound))
					{
						this.processSound(this.parsedText[lineIndex]);
					}
					else if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.shakeHor))
					{
						this.processShakeHor(this.parsedText[lineIndex]);
					}
					else if (this.parsedText[lineIndex].ToLower().StartsWith(Commands.shakeVert))
					{
						this.processShakeVert(this.parsedText[lineIndex]);
					}
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// The argument is everything after the first dot. For example, "keyword.Forest" gives
	/// "Forest", with a 1.2-second fade.
	/// </summary>
	private void processBG(string line)
	{
		this.changeBackground(line.Substring(line.IndexOf(".") + 1).Trim(), 1.2f);
	}

	private void processMusic(string line)
	{
		// The path under Resources is "Music/" plus the argument, trimmed after joining.
		SoundManager.instance.playBGM(("Music/" + line.Substring(line.IndexOf(".") + 1)).Trim());
	}

	private void processSound(string line)
	{
		SoundManager.instance.playSFX(("Sound/" + line.Substring(line.IndexOf(".") + 1)).Trim());
	}

	private void processCG(string line)
	{
		this.changeCG(("CG/" + line.Substring(line.IndexOf(".") + 1)).Trim(), true, 1f);
	}

	/// <summary>
	/// Hides the character named between the first dot and any '*' option; an unknown name is only
	/// logged.
	/// </summary>
	private void processHideChar(string line)
	{
		string[] commandParts = line.Split(new char[]
		{
			'*'
		});
		string[] nameParts = commandParts[0].Split(new char[]
		{
			'.'
		});
		string charName = this.getInUpperCaseFirstSymbol(nameParts[1]);
		if (this.characters.ContainsKey(charName))
		{
			this.characters[charName].hideCharacter();
			return;
		}
		Debug.Log("Invalid character name: " + nameParts[1]);
	}

	/// <summary>
	/// Shows or changes a character's sprite from "keyword.name.sprite", with an optional "*" slot
	/// option. For example, an option of numberInside followed by "1" places the character at slot
	/// 1. Any other option leaves position at -1.
	/// </summary>
	private void processSprite(string line)
	{
		string spriteCommand = line;
		int position = -1;
		if (line.Contains("*"))
		{
			spriteCommand = line.Substring(0, line.IndexOf("*")).Trim();
			string option = line.Split(new char[]
			{
				'*'
			})[1].Trim();
			string optionName = option.Split(new char[]
			{
				'.'
			})[0].Trim();
			optionName = "*" + optionName + ".";
			if (optionName.Equals(Commands.numberInside, StringComparison.InvariantCultureIgnoreCase))
			{
				position = Convert.ToInt32(option.Split(new char[]
				{
					'.'
				})[1].Trim());
			}
		}
		string[] parts = spriteCommand.Split(new char[]
		{
			'.'
		});
		string charName = this.getInUpperCaseFirstSymbol(parts[1]);
		if (this.characters.ContainsKey(charName))
		{
			if (!this.charactersOnScene.ContainsKey(this.characters[charName]))
			{
				// A new character is created with the sprite and then set again with the parsed
				// slot, because the creation call ignores the slot.
				this.createCharacterOnScene(charName, parts[2], -1);
			}
			this.characters[charName].changeSprite(parts[2], position);
			return;
		}
		Debug.Log("Invalid character name: " + parts[1]);
	}

	/// <summary>
	/// The argument is in milliseconds. For example, "500" pauses input for 0.5 s, and Update lifts
	/// the pause. A value that cannot be parsed is logged, and there is no pause.
	/// </summary>
	private void processPause(string line)
	{
		string duration = line.Replace(Commands.pause, string.Empty).Trim();
		try
		{
			this.pausedUntil = Time.time + float.Parse(duration) / 1000f;
			this.isPaused = true;
		}
		catch (Exception ex)
		{
			Debug.Log(ex.Message + "\n" + line);
		}
	}

	private void processShakeHor(string line)
	{
		string name = line.Split(new char[]
		{
			'.'
		})[1];
		try
		{
			// shakeChar(0) is the horizontal shake and shakeChar(1) the vertical one. If the
			// character is off stage, the lookup throws and the shake is queued until it is
			// created.
			this.charactersOnScene[this.characters[name]].GetComponent<CharacterAnimation>().shakeChar(0);
		}
		catch (Exception)
		{
			this.characters[name].playOnCreate.Add(delegate()
			{
				this.charactersOnScene[this.characters[name]].GetComponent<CharacterAnimation>().shakeChar(0);
			});
		}
	}

	private void processShakeVert(string line)
	{
		string name = line.Split(new char[]
		{
			'.'
		})[1];
		try
		{
			this.charactersOnScene[this.characters[name]].GetComponent<CharacterAnimation>().shakeChar(1);
		}
		catch (Exception)
		{
			this.characters[name].playOnCreate.Add(delegate()
			{
				this.charactersOnScene[this.characters[name]].GetComponent<CharacterAnimation>().shakeChar(1);
			});
		}
	}

	/// <summary>
	/// Mode "1" zooms out and any other value zooms in. Calls made while the character is off stage
	/// are queued with false instead of true.
	/// </summary>
	private void processZoom(string line)
	{
		string name = line.Split(new char[]
		{
			'.'
		})[1];
		string mode = line.Split(new char[]
		{
			'.'
		})[2];
		try
		{
			if (mode.Equals("1"))
			{
				this.charactersOnScene[this.characters[name]].GetComponent<CharacterAnimation>().zoomOut(true);
			}
			else
			{
				this.charactersOnScene[this.characters[name]].GetComponent<CharacterAnimation>().zoomIn(true);
			}
		}
		catch (Exception)
		{
			if (mode.Equals("1"))
			{
				this.characters[name].playOnCreate.Add(delegate()
				{
					this.charactersOnScene[this.characters[name]].GetComponent<CharacterAnimation>().zoomOut(false);
				});
			}
			else
			{
				this.characters[name].playOnCreate.Add(delegate()
				{
					this.charactersOnScene[this.characters[name]].GetComponent<CharacterAnimation>().zoomIn(false);
				});
			}
		}
	}

	/// <summary>
	/// Runs one "!" command going forward, with the same keyword lower-casing as the backward
	/// dispatcher. Checks run in order and the first match wins, so a keyword that starts with
	/// another keyword must be tested before it.
	/// </summary>
	private void processFunction(string line)
	{
		if (line.Contains("."))
		{
			string[] parts = line.Split(new char[]
			{
				'.'
			});
			line = parts[0].ToLower();
			for (int i = 1; i < parts.Length; i++)
			{
				line = line + "." + parts[i];
			}
			line = line.Trim();
		}
		if (line.StartsWith(Commands.bg))
		{
			this.processBG(line);
			return;
		}
		if (line.StartsWith(Commands.music))
		{
			this.processMusic(line);
			return;
		}
		if (line.StartsWith(Commands.sound))
		{
			this.processSound(line);
			return;
		}
		if (line.StartsWith(Commands.cg))
		{
			this.processCG(line);
			return;
		}
		// The CG hide command has to match the whole line, while the other commands only match a
		// prefix.
		if (line.Equals(Commands.hideCg, StringComparison.InvariantCultureIgnoreCase))
		{
			this.changeCG(string.Empty, false, 1f);
			return;
		}
		if (line.StartsWith(Commands.hide))
		{
			this.processHideChar(line);
			return;
		}
		if (line.StartsWith(Commands.sprite))
		{
			this.processSprite(line);
			return;
		}
		// stay only matters to formatText at parse time; nothing happens at play time.
		if (line.StartsWith(Commands.stay))
		{
			return;
		}
		if (line.StartsWith(Commands.pause))
		{
			this.processPause(line);
			return;
		}
		if (line.StartsWith(Commands.shakeHor))
		{
			this.processShakeHor(line);
			return;
		}
		if (line.StartsWith(Commands.shakeVert))
		{
			this.processShakeVert(line);
			return;
		}
		if (line.StartsWith(Commands.zoom))
		{
			this.processZoom(line);
			return;
		}
		Debug.Log("Unknown command: " + line);
	}

	/// <summary>
	/// Stopping the typing coroutine and showing currentTextLine whole gives the same result as if
	/// typing had finished. Clearing isTextWriting also restarts the auto timer.
	/// </summary>
	public void finishTextLine()
	{
		if (this.textCor != null)
		{
			base.StopCoroutine(this.textCor);
		}
		this.textBox.text = this.currentTextLine;
		this.isTextWriting = false;
	}

	/// <summary>
	/// Any typing already running is stopped first, so two coroutines never append to the same box.
	/// </summary>
	public void writeTextOutput(string text, float time)
	{
		if (this.textCor != null)
		{
			base.StopCoroutine(this.textCor);
		}
		// The marker "<DELETE>" in any case types an empty line, which clears the box.
		if (text.Equals("<DELETE>", StringComparison.InvariantCultureIgnoreCase))
		{
			this.currentTextLine = string.Empty;
		}
		else
		{
			this.currentTextLine = text;
		}
		this.isTextWriting = true;
		this.textCor = base.StartCoroutine(this.writeTextCor(this.currentTextLine, time));
	}

	/// <summary>
	/// Cross-fades to a background prefab through a black panel. Characters are hidden and input is
	/// paused for up to 3 seconds while it runs. A request for the background already showing does
	/// nothing.
	/// </summary>
	public void changeBackground(string fileName, float time = 1.2f)
	{
		// An interrupted fade leaves the black panel partly opaque, so it is cleared before a new
		// one starts.
		if (this.backgroundCor != null)
		{
			base.StopCoroutine(this.backgroundCor);
			this.backgroundPanelB.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
		}
		if (this.currentBG.Equals(fileName))
		{
			return;
		}
		this.currentBG = fileName;
		// Every background name that passes the repeat check is recorded in Settings, even one
		// that has no prefab.
		Settings.instance().addCG(fileName);
		GameObject prefab = null;
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			foreach (GameObject candidate in this.bgMobilePrefabs)
			{
				if (candidate.name.Equals(this.currentBG))
				{
					prefab = candidate;
					break;
				}
			}
		}
		else
		{
			foreach (GameObject candidate in this.bgPrefabs)
			{
				if (candidate.name.Equals(this.currentBG))
				{
					prefab = candidate;
					break;
				}
			}
		}
		// With no prefab of that name for this platform, only currentBG changes and the screen
		// stays as it is.
		if (prefab == null)
		{
			Debug.Log("NET BG: " + fileName);
			return;
		}
		this.hiddenCharacters.Clear();
		foreach (GameObject characterObject in this.charactersOnScene.Values)
		{
			this.hiddenCharacters.Add(characterObject);
			characterObject.GetComponent<CharacterAnimation>().tempHide();
		}
		this.isPaused = true;
		this.isBGPlaying = true;
		// Update lifts this pause after 3 seconds even if the coroutine is still running; the
		// coroutine lifts it again when it ends.
		this.pausedUntil = Time.time + 3f;
		this.textBox.color = new Color(1f, 1f, 1f, 0f);
		this.nameBox.color = new Color(1f, 1f, 1f, 0f);
		this.backgroundCor = base.StartCoroutine(this.changeBackgroundCor(prefab, time));
	}

	/// <summary>
	/// Shows or hides a CG by cross-fading two panels: B fades in the new picture over A, and A is
	/// made transparent once B is opaque. Hiding fades both panels out.
	/// </summary>
	public void changeCG(string fileName = "", bool show = false, float time = 1f)
	{
		Settings.instance().addCG(fileName);
		// If the last fade is cut short, B's picture is copied onto A, and A is made opaque if B
		// already was, so the old picture stays under the new fade.
		if (this.CGCor != null)
		{
			base.StopCoroutine(this.CGCor);
			this.CGPanelA.GetComponent<Image>().sprite = this.CGPanelB.GetComponent<Image>().sprite;
			if (this.CGPanelB.GetComponent<Image>().color.a == 1f)
			{
				this.CGPanelA.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
			}
		}
		if (show)
		{
			this.currentCG = fileName;
			this.CGPanelB.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
			this.CGPanelB.GetComponent<Image>().sprite = (Sprite)Resources.Load(fileName, typeof(Sprite));
			if (this.CGPanelB.GetComponent<Image>().sprite == null)
			{
				Debug.Log("NET CG: " + fileName);
			}
		}
		else
		{
			this.currentCG = null;
		}
		// A missing sprite is only logged, and the fade still runs.
		this.CGCor = base.StartCoroutine(this.changeEventCor(time, show, fileName));
	}

	/// <summary>
	/// Appends one character per step, waiting time seconds each, and marks typing done after the
	/// last character.
	/// </summary>
	private IEnumerator writeTextCor(string text, float time)
	{
		foreach (char c in text.ToCharArray())
		{
			this.textBox.text += c;
			yield return new WaitForSeconds(time);
		}
		this.isTextWriting = false;
		yield break;
	}

	/// <summary>
	/// Fades the black panel in and the text panel out over time seconds, swaps the background
	/// prefab, and then fades back. Mathf.SmoothStep clamps t, so each loop ends once t reaches 1.
	/// With time at 1.2 the whole change takes about 2.4 seconds, inside the 3-second pause.
	/// </summary>
	private IEnumerator changeBackgroundCor(GameObject bg, float time)
	{
		CanvasGroup canvas = this.outputPanel.GetComponent<CanvasGroup>();
		float startTime = Time.time;
		while (this.backgroundPanelB.GetComponent<Image>().color.a < 1f)
		{
			float t = (Time.time - startTime) / time;
			this.backgroundPanelB.GetComponent<Image>().color = new Color(0f, 0f, 0f, Mathf.SmoothStep(0f, 1f, t));
			canvas.alpha = Mathf.SmoothStep(1f, 0f, t);
			yield return null;
		}
		// Every old background object is destroyed before the new prefab is created under
		// bgHolder.
		for (int i = this.bgHolder.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(this.bgHolder.GetChild(i).gameObject);
		}
		GameObject go = UnityEngine.Object.Instantiate<GameObject>(bg, this.bgHolder);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		// Waiting one frame lets the new background appear under the black panel before the fade
		// back starts.
		yield return null;
		startTime = Time.time;
		while (this.backgroundPanelB.GetComponent<Image>().color.a > 0f)
		{
			float t = (Time.time - startTime) / time;
			this.backgroundPanelB.GetComponent<Image>().color = new Color(0f, 0f, 0f, Mathf.SmoothStep(1f, 0f, t));
			canvas.alpha = Mathf.SmoothStep(0f, 1f, t);
			yield return null;
		}
		// Characters come back one by one, and an error on one does not stop the rest.
		foreach (GameObject characterObject in this.hiddenCharacters)
		{
			try
			{
				characterObject.GetComponent<CharacterAnimation>().tempReturn();
			}
			catch (Exception)
			{
			}
		}
		this.nameBox.color = new Color(1f, 1f, 1f, 1f);
		this.textBox.color = new Color(1f, 1f, 1f, 1f);
		// Assigning the line to itself runs the setter again, which clears the box and types the
		// current line from the start.
		this.outputText = this.outputText;
		this.hiddenCharacters.Clear();
		this.isPaused = false;
		this.isBGPlaying = false;
		this.backgroundCor = null;
		yield break;
	}

	/// <summary>
	/// Fades the CG panels in or out over time seconds. For a fixed set of CG names, the grey panel
	/// also darkens toward an alpha of 0.78 while the CG fades in; hiding fades it back to 0.
	/// </summary>
	private IEnumerator changeEventCor(float time, bool show, string fileName = "")
	{
		float startTime = Time.time;
		float grey = this.CGGreyPanel.GetComponent<Image>().color.a;
		if (show)
		{
			while (this.CGPanelB.GetComponent<Image>().color.a < 1f)
			{
				float t = (Time.time - startTime) / time;
				this.CGPanelB.GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0f, 1f, t));
				if (this.currentCG != null && (this.currentCG.Contains("Chibi_Bolshaya_Medveditsa_1") || this.currentCG.Contains("Chibi_Bolshaya_Medveditsa_1_A") || this.currentCG.Contains("Chibi_Bolshaya_Medveditsa_2") || this.currentCG.Contains("Chibi_Bolshaya_Medveditsa_6") || this.currentCG.Contains("Chibi_Bolshaya_Medveditsa_6_A") || this.currentCG.Contains("Chibi_Bolshaya_Medveditsa_7_2") || this.currentCG.Contains("Chibi_Bolshaya_Medveditsa_7_A")) && this.CGGreyPanel.GetComponent<Image>().color.a < 0.78f)
				{
					this.CGGreyPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, Mathf.SmoothStep(grey, 0.78f, t));
				}
				yield return null;
			}
			// B now holds the visible picture, so A is made transparent for the next change.
			this.CGPanelA.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		}
		else
		{
			// Both panels fade out from full opacity, so one that was already clear briefly
			// flashes back before it fades.
			while (this.CGPanelB.GetComponent<Image>().color.a > 0f || this.CGPanelA.GetComponent<Image>().color.a > 0f)
			{
				float t = (Time.time - startTime) / time;
				this.CGPanelA.GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1f, 0f, t));
				this.CGPanelB.GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1f, 0f, t));
				if (this.CGGreyPanel.GetComponent<Image>().color.a > 0f)
				{
					this.CGGreyPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, Mathf.SmoothStep(grey, 0f, t));
				}
				yield return null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Back, save, load, options and auto are all ignored during a pause or while another menu
	/// holds input.
	/// </summary>
	public void backButtonClick()
	{
		if (this.isPaused || !this.isActionAllowed)
		{
			return;
		}
		this.processClick(false);
	}

	public void saveButtonClick()
	{
		if (this.isPaused || !this.isActionAllowed)
		{
			return;
		}
		// Input stays blocked until isActionAllowed is set true again once the window closes.
		this.isActionAllowed = false;
		SaveLoadManager.instance.showSaveWindow();
	}

	public void loadButtonClick()
	{
		if (this.isPaused || !this.isActionAllowed)
		{
			return;
		}
		this.isActionAllowed = false;
		SaveLoadManager.instance.showLoadWindow();
	}

	public void optionsButtonClick()
	{
		if (this.isPaused || !this.isActionAllowed)
		{
			return;
		}
		this.isActionAllowed = false;
		OptionsManager.instance.gameObject.SetActive(true);
	}

	public void autoButtonClick()
	{
		if (this.isPaused || !this.isActionAllowed)
		{
			return;
		}
		// Turning auto on or off restarts the timer, so the first auto step waits the full autoCD.
		this.isAuto = !this.isAuto;
		this.nextAuto = Time.time + this.autoCD;
		if (this.isAuto)
		{
			this.autoButton.text = ((Settings.instance().currentLanguage == Settings.lang.ru) ? "СТОП" : "STOP");
			return;
		}
		this.autoButton.text = ((Settings.instance().currentLanguage == Settings.lang.ru) ? "АВТО" : "AUTO");
	}

	/// <summary>
	/// Settings are saved before quitting; outside the editor the process is then killed.
	/// </summary>
	private void OnApplicationQuit()
	{
		Settings.instance().saveSettings();
		if (!Application.isEditor)
		{
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}

	public static DialogueManager instance = null;

	public Transform bgHolder;

	public GameObject characterPrefab;

	public TextMeshProUGUI nameBox;

	public TextMeshProUGUI textBox;

	public GameObject backgroundPanelA;

	public GameObject backgroundPanelB;

	public GameObject CGPanelA;

	public GameObject CGPanelB;

	public GameObject CGGreyPanel;

	public GameObject dialogueCanvas;

	public GameObject outputPanel;

	public GameObject characterPanel;

	public GameObject mainMenuPanel;

	public TextMeshProUGUI backButton;

	public TextMeshProUGUI saveButton;

	public TextMeshProUGUI loadButton;

	public TextMeshProUGUI settingsButton;

	public TextMeshProUGUI autoButton;

	public List<GameObject> bgPrefabs = new List<GameObject>();

	public List<GameObject> bgMobilePrefabs = new List<GameObject>();

	/// <summary>
	/// The script after formatText; nextLine indexes into it. The list keeps exactly one entry per
	/// source line.
	/// </summary>
	public List<string> parsedText = new List<string>();

	/// <summary>
	/// Index of the line on screen; -1 before the first step.
	/// </summary>
	public int nextLine = -1;

	public string currentTextLine = string.Empty;

	public string currentBG = string.Empty;

	public string currentCG = string.Empty;

	public string currentBGM = string.Empty;

	public byte[] currentScreenShot;

	public bool isGameStarted = false;

	private bool _isTextWriting = false;

	public bool isCreditsRolling = false;

	public bool isActionAllowed = false;

	private bool isPaused = false;

	public bool isBGPlaying = false;

	private bool isAuto = false;

	/// <summary>
	/// Seconds auto mode waits after a line is fully shown.
	/// </summary>
	private float autoCD = 2f;

	private float pausedUntil;

	private float nextAuto;

	/// <summary>
	/// Scale factors from calculateScreen; one of them is always 1 and the other is at most about
	/// 1.
	/// </summary>
	public float multyH = 1f;

	public float multyW = 1f;

	public float nextSkipTime;

	private string _outputText = string.Empty;

	private string _outputChar = string.Empty;

	/// <summary>
	/// Registered characters, keyed by capitalized name; filled by readLine.
	/// </summary>
	public Dictionary<string, Character> characters = new Dictionary<string, Character>();

	/// <summary>
	/// A key's presence means the character has a stage object.
	/// </summary>
	public Dictionary<Character, GameObject> charactersOnScene = new Dictionary<Character, GameObject>();

	/// <summary>
	/// Characters hidden for a background change, brought back when the change ends.
	/// </summary>
	public List<GameObject> hiddenCharacters = new List<GameObject>();

	/// <summary>
	/// Parent of the dummy objects addNumbers uses, whose sibling order models the stage slots.
	/// </summary>
	[SerializeField]
	private GameObject dummyHolder;

	/// <summary>
	/// Dummies that are moved here no longer count toward any slot.
	/// </summary>
	[SerializeField]
	private GameObject dummyTrash;

	/// <summary>
	/// -1 on both axes means no touch is being tracked.
	/// </summary>
	private Vector2 touchOrigin = -Vector2.one;

	private Coroutine textCor;

	private Coroutine backgroundCor;

	private Coroutine CGCor;

	/// <summary>
	/// Each character's current slot dummy while addNumbers runs.
	/// </summary>
	private Dictionary<Character, GameObject> dummyCol = new Dictionary<Character, GameObject>();
}
