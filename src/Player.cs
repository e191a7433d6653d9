/*
 * Owns the player's health and the first-person targeting loop, and creates the hands, main
 * character and tarsier from prefabs in Awake. Each frame Update casts a ray from the camera and
 * selects an interactable object under the reticle. It activates that object once the reticle has
 * stayed locked on for the object's duration. Hits reduce health, cancel the selection and end the
 * game at zero. Stage runners call Init and SetInteractable(true) to start gameplay, and use the
 * snap, run and person-switch helpers to stage their cutscenes.
 */
using System;
using UnityEngine;

namespace Dalsatix {
	public class Player : SingletonBehaviour<Player> {
		/// <summary>
		/// Health starts here on Init and each Hit removes one, so the fourth hit calls
		/// GameManager.GameOver.
		/// </summary>
		public const int MAX_HEALTH = 4;
		
		public int Health { get; private set; }
	
		public GameObject HandsPrefab;
		public GameObject CharacterPrefab;
		public GameObject TarsierPrefab;
		[HideInInspector] public Hands Hands;
		[HideInInspector] public MainCharacter Character;
		[HideInInspector] public Tarsier Tarsier;
		[HideInInspector] public Transform RootTr;
	
		public void Awake() {
			this.RootTr = GetComponent<Transform>();
			this.Hands = Instantiate(this.HandsPrefab).GetComponent<Hands>();
			this.Hands.Hide();
			this.Character = Instantiate(this.CharacterPrefab).GetComponent<MainCharacter>();
			this.Tarsier = Instantiate(this.TarsierPrefab).GetComponent<Tarsier>();
		}
		
		public void Init() {
			Health = MAX_HEALTH;
			UIGameHUD.Instance.Health.SetHealth(this.Health);
		}
	
		private InteractableObject selectedObject;
		private float objectLockOnSecs = 0;
		
		private bool interactable;
		/// <summary>
		/// Set when a hit cancels the selection. While it is set, RefreshObjectSelection picks no
		/// new target until the ray hits a BlockReticle collider or nothing, so the player must
		/// look away before targeting again.
		/// </summary>
		private bool selectionForceCanceled;
		
		public void Update() {
			// No targeting or lock-on progress happens in the game-over state or while paused.
			if ((GameManager.Instance.GameState.Equals(GameManager.State.GameOver))
				|| (GameManager.Instance.Paused)) {
				return;
			}
			
			if (interactable && UIGameHUD.Instance.Reticle.IsShowing) {
				RefreshObjectSelection();
			}
	
			if (selectedObject) {
				if (!selectedObject.IsSelectable()) {
					ClearSelection(false);
					return;
				}
				
				if (UIGameHUD.Instance.Reticle.IsLockedOn) {
					objectLockOnSecs += Time.deltaTime;
					if (objectLockOnSecs >= selectedObject.LockOnDurationSecs) {
						UIGameHUD.Instance.Reticle.Confirm();
						if(Hands.Showing){
							Hands.AttackAnim();
							Hands.Staff.Flash();
						}
						AudioManager.Instance.Play2DSE("hs_se_target");
						selectedObject.Activate();
						ClearSelection(false);
					}
				}
			} else {
				// With nothing selected, a leftover reticle lock is released.
				if (UIGameHUD.Instance.Reticle.IsLockedOn) {
					UIGameHUD.Instance.Reticle.LockOff();
				}
			}
		}
		
		public void RefreshObjectSelection() {
			Ray ray = new Ray(CameraManager.Instance.CamTr.position, CameraManager.Instance.CamTr.forward);
			int layerBitMask = 1 << LayerMask.NameToLayer("InteractableObject") | 1 << LayerMask.NameToLayer("BlockReticle");
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo, 1000f, layerBitMask)) {
				GameObject obj = hitInfo.collider.gameObject;
				if (obj.layer == LayerMask.NameToLayer("BlockReticle")) {
					if (selectionForceCanceled) {
						selectionForceCanceled = false;
					}
					ClearSelection(false);
					return;
				}
				
				if (selectionForceCanceled) {
					return;
				}
				
				InteractableObject io = obj.GetComponent<InteractableObject>();
				if (io.IsSelectable() && !io.Equals(selectedObject)) {
					SelectObject(io);
				}
			} else {
				if (selectionForceCanceled) {
					selectionForceCanceled = false;
				}
				ClearSelection(false);
			}
		}
		
		public void SelectObject(InteractableObject interactableObject) {
			UIGameHUD.Instance.Reticle.LockOn(interactableObject.LockOnDurationSecs);
			// The hands animation and staff glow follow the selection only while the hands are
			// shown, e.g. not after ToFirstPerson(false, …).
			if(Hands.Showing){
				Hands.SetAimingAnim(true);
				Hands.Staff.Glow();
			}
			this.selectedObject = interactableObject;
			this.selectedObject.LockOn();
			this.objectLockOnSecs = 0;
		}
		
		public void ClearSelection(bool forceCleared) {
			if (!interactable || !selectedObject) {
				return;
			}
			
			// The flag is set only when input is on and something was selected; a hit with no
			// current target leaves targeting free.
			if (forceCleared) {
				selectionForceCanceled = true;
			}
			if(Hands.Showing){
				Hands.SetAimingAnim(false);
				Hands.Staff.Dim();
			}
			UIGameHUD.Instance.Reticle.LockOff();
			selectedObject.LockOff();
			selectedObject = null;
			objectLockOnSecs = 0;
		}
		
		public void SetInteractable(bool interactable) {
			if (this.interactable == interactable) {
				return;
			}
			
			if (interactable) {
				UIGameHUD.Instance.Reticle.Show();
			} else {
				// The selection is cleared before interactable becomes false, because
				// ClearSelection returns early once input is off.
				this.ClearSelection(false);
				UIGameHUD.Instance.Reticle.Hide();
			}
			this.interactable = interactable;
			ResetFlags();
		}
		
		public void ResetFlags() {
			this.selectionForceCanceled = false;
		}
		
		public void Hit(Vector3 position) {
			if (!GameManager.Instance.IsUpdatable()) {
				return;
			}
			
			// Once health is zero further hits are ignored, so GameOver is called only on the hit
			// that takes health from 1 to 0.
			if (this.Health <= 0) {
				return;
			}
			
			AudioManager.Instance.Play2DSE("hs_se_hit");
			
			this.Health -= 1;
			this.ClearSelection(true);
			UIGameHUD.Instance.DamageDirectionIndicator.AddDamage(position);
			UIGameHUD.Instance.Health.SetHealth(this.Health);
			
			if(Hands.Showing)
				Hands.Staff.Damage(this.Health);
			
			if (this.Health <= 0) {
				GameManager.Instance.GameOver();
			}
		}
		
		public void ToFirstPerson(bool showHands, bool hideTarsier) {
			if(showHands) Hands.Show();
			this.HideCharacters(hideTarsier);
			this.Tarsier.SetLookAtTarget(CameraManager.Instance.CamTr);
			this.Tarsier.SetLookingAt(true);
		}
		
		public void ToThirdPerson() {
			this.SetInteractable(false);
			this.Hands.Hide();
			this.ShowCharacters();
			UIGameHUD.Instance.Health.Hide();
			
			this.Tarsier.SetLookingAt(false);
		}
		
		public void ShowCharacters() {
			Character.Show();
			Tarsier.Show();
		}
		
		public void HideCharacters(bool hideTarsier) {
			Character.Hide();
			if (hideTarsier) {
				Tarsier.Hide();
			}
		}
		
		public void SnapCharactersToAnchor(Transform anchor) {
			Character.SnapToAnchor(anchor);
			Tarsier.OffsetSnapToCharacterAnchor(anchor);
		}
		
		public void SnapTarsierToAnchor(Transform anchor) {
			Tarsier.SnapToAnchor(anchor);
		}
		
		
		public void RunCharactersOnPath(Transform pathRoot, Action onComplete) {
			// onComplete is tied to the character's run; the tarsier follows the same path without
			// a callback.
			Character.Run(pathRoot, onComplete);
			Tarsier.OffsetFollowCharacterRun(pathRoot);
		}
		
	}
}
