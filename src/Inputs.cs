/*
 * A serializable binding of several key codes plus an optional scroll-wheel direction. KeyPress,
 * KeyDown and KeyUp report true when any bound key is in that state or the wheel moves the bound
 * way. Updater pairs such a binding with an action group and a shooter group, firing both when the
 * chosen key state occurs and an optional value range passes. Updater.Group runs a list of
 * updaters, and GetKeyCodeName supplies short display labels for key codes.
 */
using UnityEngine;

[System.Serializable]
public class Inputs
{
	// // // MouseWheel
	public enum MouseWheel
	{
		None,
		Up,
		Down,
	};

	// Public
	public KeyCode[] keys;
	public MouseWheel mouseWheel;

	#region Methods

	/// <summary>
	/// Escape is ignored when running as a web player; on every other platform all keys are
	/// allowed.
	/// </summary>
	private bool CheckExternalAvailability( KeyCode keyCode)
	{
		if ( Application.isWebPlayer && keyCode == KeyCode.Escape) return false;
		return true;
	}

	/// <summary>
	/// Reads the "Mouse ScrollWheel" axis on each call. None never matches, Up needs a positive
	/// value and Down needs a negative one.
	/// </summary>
	public bool CheckMouseWheel()
	{
		switch ( mouseWheel)
		{
		case MouseWheel.Up: if ( Input.GetAxis( "Mouse ScrollWheel") > 0) return true; break;
		case MouseWheel.Down: if ( Input.GetAxis( "Mouse ScrollWheel") < 0) return true; break;
		}

		return false;
	}

	/// <summary>
	/// Skipped or idle keys fall through to the wheel check. That check is identical in all three
	/// methods, so one wheel tick counts as a press, a down and an up alike. An empty keys array
	/// leaves only the wheel.
	/// </summary>
	public bool KeyPress()
	{
		for ( int i = 0 ; i < keys.Length ; i++)
		{
			if ( !CheckExternalAvailability( keys[i])) continue;
			if ( Input.GetKey( keys[i]))
			{
				return true;
			}
		}
		if ( CheckMouseWheel()) return true;

		return false;
	}
	
	public bool KeyDown()
	{
		for ( int i = 0 ; i < keys.Length ; i++)
		{
			if ( !CheckExternalAvailability( keys[i])) continue;
			if ( Input.GetKeyDown( keys[i]))
			{
				return true;
			}
		}
		if ( CheckMouseWheel()) return true;
		
		return false;
	}
	
	public bool KeyUp()
	{
		for ( int i = 0 ; i < keys.Length ; i++)
		{
			if ( !CheckExternalAvailability( keys[i])) continue;
			if ( Input.GetKeyUp( keys[i]))
			{
				return true;
			}
		}
		if ( CheckMouseWheel()) return true;
		
		return false;
	}

	#endregion

	#region All Auxiliary Methods

	/// <summary>
	/// None gives an empty string and mouse buttons are numbered from one, so Mouse0 becomes "Mouse
	/// 1". Left Shift, Control and Alt lose their side prefix, while right-hand keys keep "R". Any
	/// key not listed falls back to its enum name.
	/// </summary>
	public static string GetKeyCodeName( KeyCode keyCode)
	{
		switch ( keyCode)
		{
		case KeyCode.None: return "";
		case KeyCode.KeypadPeriod: return "KP Period";
		case KeyCode.KeypadDivide: return "KP Divide";
		case KeyCode.KeypadMultiply: return "KP Multi";
		case KeyCode.KeypadMinus: return "KP Minus";
		case KeyCode.KeypadPlus: return "KP Plus";
		case KeyCode.KeypadEnter: return "KP Enter";
		case KeyCode.KeypadEquals: return "KP Equals";
		case KeyCode.UpArrow: return "U Arrow";
		case KeyCode.DownArrow: return "D Arrow";
		case KeyCode.RightArrow: return "R Arrow";
		case KeyCode.LeftArrow: return "L Arrow";
		case KeyCode.LeftParen: return "L Paren";
		case KeyCode.RightParen: return "R Paren";
		case KeyCode.LeftBracket: return "L Brack";
		case KeyCode.RightBracket: return "R Brack";
		case KeyCode.RightShift: return "R Shift";
		case KeyCode.LeftShift: return "Shift";
		case KeyCode.RightControl: return "R Ctrl";
		case KeyCode.LeftControl: return "Control";
		case KeyCode.RightAlt: return "R Alt";
		case KeyCode.LeftAlt: return "Alt";
		case KeyCode.LeftCommand: return "Com";
		case KeyCode.LeftWindows: return "Win";
		case KeyCode.RightCommand: return "R Com";
		case KeyCode.RightWindows: return "R Win";
		case KeyCode.Mouse0: return "Mouse 1";
		case KeyCode.Mouse1: return "Mouse 2";
		case KeyCode.Mouse2: return "Mouse 3";
		case KeyCode.Mouse3: return "Mouse 4";
		case KeyCode.Mouse4: return "Mouse 5";
		case KeyCode.Mouse5: return "Mouse 6";
		case KeyCode.Mouse6: return "Mouse 7";
		}
		return keyCode.ToString();
	}

	#endregion

	#region Updater
	
	[System.Serializable]
	public class Updater
	{
		// // // Type
		public enum Type
		{
			KeyDown,
			KeyPress,
			KeyUp,
		}
		
		// Public
		public Type type;
		public bool useValuesRestrictionFrom;
		public float valueRestrictionFrom;
		public bool useValuesRestrictionTo;
		public float valueRestrictionTo;

		public Inputs inputs;
		public ActionsGroup actions;
		public Shooter.Group shooters;
		
		#region Methods
		
		/// <summary>
		/// Both bounds are inclusive: with from 2 and to 5, a value of 2 or 5 passes, while 1.9 or
		/// 5.1 returns early. Actions run before shooters, and each group runs at most once per
		/// call.
		/// </summary>
		public void Update( float valueRestriction)
		{
			if ( useValuesRestrictionFrom && valueRestriction < valueRestrictionFrom) return;
			if ( useValuesRestrictionTo && valueRestriction > valueRestrictionTo) return;
			
			switch ( type)
			{
			// A type outside the three cases skips the key check entirely and fires
			// unconditionally.
			case Type.KeyDown: if ( !inputs.KeyDown()) return; break;
			case Type.KeyPress: if ( !inputs.KeyPress()) return; break;
			case Type.KeyUp: if ( !inputs.KeyUp()) return; break;
			}
			
			actions.Make();
			shooters.Shoot();
		}

		/// <summary>
		/// Passing 0 means any enabled range must include 0 for this updater to fire.
		/// </summary>
		public void Update()
		{
			Update( 0.0f);
		}
		
		#endregion

		//
		// Group
		//
		[System.Serializable]
		public class Group
		{
			#region Properties
			
			// Public
			public Updater[] updaters;
			
			#endregion
			
			#region Logic
			
			/// <summary>
			/// Each updater tests the same value on its own, in array order.
			/// </summary>
			public void Update( float valueRestriction)
			{
				foreach ( Updater updater in updaters)
				{
					updater.Update( valueRestriction);
				}
			}
			
			public void Update()
			{
				Update( 0.0f);
			}
			
			#endregion
		}
	}
	
	#endregion
}
