/*
 * A collectible coin that is shown at a world position and pays out on the first touch. The touch
 * reports to the callback given in Init, turns off the collider so the coin cannot be tapped
 * again, and switches to the touched look with an animation and a sound. Touch callbacks are
 * registered while the object is active and removed when it is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IngameCoin : MonoBehaviour {
    private enum StateType { Normal, Touch }

	[SerializeField] private Animation anim;

    [SerializeField] private List<GameObject> states;

    private IngameCoinControl owner;

    private Action<IngameCoin> onClick;

    private Collider coll;

	public void Init( IngameCoinControl _owner,  Action<IngameCoin> _onClick ) {
        owner = _owner;
        onClick = _onClick;

		// Init must run before Show or Hide, which use this collider.
		coll = GetComponent<BoxCollider>();

		SetState( StateType.Normal );
	}

    public void Show( Vector3 _pos ) {
        transform.position = _pos;

		gameObject.SetActive( true );
        coll.enabled = true;

        SetState( StateType.Normal );
    }

    public void Hide() {
		gameObject.SetActive( false );
		coll.enabled = false;
	}

	#region Hw Event Handler
	private void OnEnable() {
		SingletonMB<TouchChecker>.instance.AddCallback_TouchStart( gameObject, On_TouchStart );
		SingletonMB<TouchChecker>.instance.AddCallback_TouchDown( gameObject, On_TouchDown );
		SingletonMB<TouchChecker>.instance.AddCallback_TouchUp( gameObject, On_TouchUp );
	}

	private void OnDisable() {
		SingletonMB<TouchChecker>.instance.RemoveCallback_TouchStart( gameObject );
		SingletonMB<TouchChecker>.instance.RemoveCallback_TouchDown( gameObject );
		SingletonMB<TouchChecker>.instance.RemoveCallback_TouchUp( gameObject );
	}
	#endregion

	/// <summary>
	/// states is indexed by StateType, so its first entry must be the normal look and its second
	/// the touched look.
	/// </summary>
	private void SetState( StateType _stateType ) {
        for( int i = 0; i < states.Count; ++i ) {
            states[i].SetActive( false );
		}

		states[( int )_stateType].SetActive( true );

        if( _stateType == StateType.Touch ) {
            anim.Play();
			GameManager.instance.PlaySound( "SFX_Coin" );
        }
	}

	#region TouchChecker Callbacks
	private void On_TouchStart( Vector3 _touchPos ) {
        onClick( this );

		coll.enabled = false;
		SetState( StateType.Touch );
	}

	private void On_TouchDown( Vector3 _touchPos ) {
	}

	private void On_TouchUp( Vector3 _touchPos ) {
	}
	#endregion
}
