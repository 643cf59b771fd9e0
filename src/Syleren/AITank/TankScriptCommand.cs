/*
 * Serializable record for one tank script step: a command kind, an id, a time, up to two string,
 * float and bool parameters, and a GameObject. Each constructor fills one subset, and the rest
 * keep their defaults: strings string.Empty, numbers 0, bools false, _gObject null. Which fields
 * matter depends on _command; this class only stores them.
 */
using UnityEngine;

namespace Syleren.AITank
{
	/// <summary>
	/// System.Serializable lets Unity save instances in serialized fields and show them in the
	/// inspector.
	/// </summary>
	[System.Serializable]
	public class TankScriptCommand
	{
		public ETankScriptCommand	_command;
		public string						_id = string.Empty;
		public float						_time;
		/// <summary>
		/// String parameters stay string.Empty when a constructor leaves them unset, e.g. the
		/// float-time constructor.
		/// </summary>
		public string						_paramStr1 = string.Empty;
		public string						_paramStr2 = string.Empty;
		public float						_paramFloat1;
		public float						_paramFloat2;
		public bool							_paramBool1;
		public bool							_paramBool2;
		public GameObject					_gObject;
		
		public TankScriptCommand(ETankScriptCommand command, string id, string paramStr1)
		{
			_command = command;
			_id = id;
			_paramStr1 = paramStr1;
		}
		
		/// <summary>
		/// The only constructor that sets _gObject.
		/// </summary>
		public TankScriptCommand(ETankScriptCommand command, string id, GameObject gObject)
		{
			_command = command;
			_id = id;
			_gObject = gObject;
		}
		
		public TankScriptCommand(ETankScriptCommand command, string id, float time)
		{
			_command = command;
			_id = id;
			_time = time;
		}

		public TankScriptCommand(ETankScriptCommand command, string id, float time, bool paramBool1)
		{
			_command = command;
			_id = id;
			_time = time;
			_paramBool1 = paramBool1;
		}

		public TankScriptCommand(ETankScriptCommand command, string id, float time, string paramStr1)
		{
			_command = command;
			_id = id;
			_time = time;
			_paramStr1 = paramStr1;
		}
		
		public TankScriptCommand(ETankScriptCommand command, string id, float time, float paramFloat1, string paramStr1)
		{
			_command = command;
			_id = id;
			_time = time;
			_paramStr1 = paramStr1;
			_paramFloat1 = paramFloat1;
		}
		
		public TankScriptCommand(ETankScriptCommand command, string id, float time, float paramFloat1, float paramFloat2, bool paramBool1, bool paramBool2)
		{
			_command = command;
			_id = id;
			_time = time;
			_paramFloat1 = paramFloat1;
			_paramFloat2 = paramFloat2;
			_paramBool1 = paramBool1;
			_paramBool2 = paramBool2;
		}

		/// <summary>
		/// The target string goes into _paramStr1, the same field the other string constructors
		/// use.
		/// </summary>
		public TankScriptCommand(ETankScriptCommand command, string id, float time, string target, bool paramBool1, bool paramBool2)
		{
			_command = command;
			_id = id;
			_time = time;
			_paramStr1 = target;
			_paramBool1 = paramBool1;
			_paramBool2 = paramBool2;
		}
		
		/// <summary>
		/// The only constructor that sets _paramStr2; _time stays 0 here.
		/// </summary>
		public TankScriptCommand(ETankScriptCommand command, string id, string paramStr1, string paramStr2, float paramFloat1, float paramFloat2)
		{
			_command = command;
			_id = id;
			_paramStr1 = paramStr1;
			_paramStr2 = paramStr2;
			_paramFloat1 = paramFloat1;
			_paramFloat2 = paramFloat2;
		}
	}
}
