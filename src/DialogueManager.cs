/*
 * Parses the DialogueChain text resource once in Awake into named chains of avatar, text and
 * seconds. PlayDialogueChain shows each piece of a chain in turn on the UIDialogue component and
 * then calls back. SetUIDialogueComponent must be called before any chain plays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalsatix {
	public class DialogueManager : SingletonBehaviour<DialogueManager> {
		public struct DialoguePiece {
			public string Avatar;
			public string Text;				
			public float DisplaySecs;	
		}

		Dictionary<string, DialoguePiece[]> dialogueChains;
		UIDialogue dialogueComponent;

		public void Awake() {
			dialogueChains = new Dictionary<string, DialoguePiece[]>();

			var res = Resources.Load("Text/DialogueChain") as TextAsset;
			// The split is on each character of the newline string, so "\r\n" also yields empty
			// entries; the fewer-than-three-fields check below skips them.
			var lines = res.text.Split(Environment.NewLine.ToCharArray());
			var key = string.Empty;

			var list = new List<DialoguePiece>();
			for (int i = 0, n = lines.Length; i < n; i++) {
				var line = lines[i];

				// A header line closes the chain collected so far and starts a new key;
				// Dictionary.Add throws if a key repeats.
				if (line.StartsWith("DC_")) {
					if (!string.IsNullOrEmpty(key))
						dialogueChains.Add(key, list.ToArray());
					
					line = line.Remove(0, "DC_".Length);
					key = line;
					list.Clear();
				} else {
					var dp = new DialoguePiece();
					var tokens = line.Split(new char[]{ ':' });

					// For example, "Boy:Hello<br>there:3" gives avatar Boy, two lines of text and
					// 3 seconds; int.Parse means the seconds must be whole numbers.
					if (tokens.Length < 3)
						continue;

					dp.Avatar = tokens[0];
					dp.Text = tokens[1];
					dp.Text = dp.Text.Replace("<br>", Environment.NewLine);

					dp.DisplaySecs = int.Parse(tokens[2]);
					list.Add(dp);
				}
			}

			// The last chain has no header after it, so it is stored here once the loop ends.
			dialogueChains.Add(key, list.ToArray());
		}

		public void SetUIDialogueComponent(UIDialogue dialogueComponent) {
			this.dialogueComponent = dialogueComponent;
		}

		public void PlayDialogueChain(string key, System.Action onComplete) {
			dialogueComponent.ClearText();
			dialogueComponent.ClearAvatar();

			StartCoroutine(dialogueChainCoroutine(key, onComplete));
		}

		IEnumerator dialogueChainCoroutine(string key, System.Action onComplete) {
			// An unknown key throws KeyNotFoundException before the window opens.
			var dp = dialogueChains[key];
			dialogueComponent.ShowWindow();
			yield return new WaitForSeconds(0.5f);

			for (int i = 0, n = dp.Length; i < n; i++) {
				dialogueComponent.SetAvatar(dp[i].Avatar);
				dialogueComponent.SetText(dp[i].Text);
				yield return new WaitForSeconds(dp[i].DisplaySecs);
			}

			dialogueComponent.HideWindow();
			yield return new WaitForSeconds(0.5f);

			if (onComplete != null)
				onComplete.Invoke();
		}
	}
}
