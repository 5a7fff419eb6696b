// Stand-in for HOTween's Holoville.HOTween.Tweener (tween engine plug-in): moves fields or properties of one target, found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener : TweenComponent
	{
		const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		class PropTween
		{
			public FieldInfo field;
			public PropertyInfo property;
			public object startValue, endValue;
		}

		readonly object _target;
		readonly float _duration;
		readonly float _delay;
		readonly EaseType _easeType;
		readonly bool _isFrom;
		readonly List<PropTween> _props = new List<PropTween>();

		internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
		{
			_target = target;
			_duration = duration;
			_isFrom = isFrom;
			_delay = parms._delay;
			_easeType = parms._easeType;
			_loops = parms._loops;
			_loopType = parms._loopType;
			_autoKill = parms._autoKill;
			_intId = parms._intId;
			_onStart = parms._onStart;
			_onUpdate = parms._onUpdate;
			_onComplete = parms._onComplete;
			foreach (KeyValuePair<string, object> prop in parms._props) {
				PropTween p = FindMember(prop.Key);
				if (p == null) {
					Debug.LogWarning("HOTween: " + target.GetType().Name + " has no field or property named " + prop.Key);
					continue;
				}
				p.endValue = ConvertTo(prop.Value, MemberType(p));
				_props.Add(p);
			}
			// A From tween shows its given values at once and moves back to the current ones.
			if (_isFrom) {
				foreach (PropTween p in _props) {
					p.startValue = p.endValue;
					p.endValue = GetValue(p);
					SetValue(p, p.startValue);
				}
			}
		}

		internal float fullDuration
		{
			get { return _delay + _duration * Math.Max(_loops, 1); }
		}

		internal override bool Has(object target)
		{
			return ReferenceEquals(this, target) || ReferenceEquals(_target, target);
		}

		internal override bool IsTargetDestroyed()
		{
			UnityEngine.Object obj = _target as UnityEngine.Object;
			return !ReferenceEquals(obj, null) && obj == null;
		}

		internal override void Goto(float elapsed)
		{
			if (_complete || _killed)
				return;
			_elapsed = elapsed;
			if (elapsed < _delay)
				return;
			if (!_started) {
				_started = true;
				if (!_isFrom) {
					foreach (PropTween p in _props)
						p.startValue = GetValue(p);
				}
				if (_onStart != null)
					_onStart();
			}
			float t = elapsed - _delay;
			bool done = _duration <= 0f || (_loops >= 0 && t >= _duration * Math.Max(_loops, 1));
			float position;
			if (done) {
				// An even number of yoyo loops ends back at the start.
				position = _loopType == LoopType.Yoyo && Math.Max(_loops, 1) % 2 == 0 ? 0f : 1f;
			} else {
				int loop = (int)(t / _duration);
				position = (t - loop * _duration) / _duration;
				if (_loopType == LoopType.Yoyo && loop % 2 == 1)
					position = 1f - position;
			}
			float eased = Ease(_easeType, position);
			foreach (PropTween p in _props)
				SetValue(p, Interpolate(p.startValue, p.endValue, eased));
			if (_onUpdate != null)
				_onUpdate();
			if (done) {
				_complete = true;
				if (_onComplete != null)
					_onComplete();
			}
		}

		PropTween FindMember(string name)
		{
			for (Type type = _target.GetType(); type != null; type = type.BaseType) {
				PropertyInfo property = type.GetProperty(name, MemberFlags);
				if (property != null && property.CanRead && property.CanWrite)
					return new PropTween { property = property };
				FieldInfo field = type.GetField(name, MemberFlags);
				if (field != null)
					return new PropTween { field = field };
			}
			return null;
		}

		static Type MemberType(PropTween p)
		{
			return p.field != null ? p.field.FieldType : p.property.PropertyType;
		}

		object GetValue(PropTween p)
		{
			return p.field != null ? p.field.GetValue(_target) : p.property.GetValue(_target, null);
		}

		void SetValue(PropTween p, object value)
		{
			if (p.field != null)
				p.field.SetValue(_target, value);
			else
				p.property.SetValue(_target, value, null);
		}

		// An end value given as another number type (0 for a float field) takes the member's type.
		static object ConvertTo(object value, Type type)
		{
			if (value == null || value.GetType() == type || !type.IsPrimitive || !(value is IConvertible))
				return value;
			return Convert.ChangeType(value, type);
		}

		static object Interpolate(object from, object to, float t)
		{
			if (from is float)
				return (float)from + ((float)to - (float)from) * t;
			if (from is int)
				return (int)Math.Round((int)from + ((int)to - (int)from) * (double)t, MidpointRounding.AwayFromZero);
			if (from is Vector2)
				return (Vector2)from + ((Vector2)to - (Vector2)from) * t;
			if (from is Vector3)
				return (Vector3)from + ((Vector3)to - (Vector3)from) * t;
			if (from is Color)
				return (Color)from + ((Color)to - (Color)from) * t;
			if (from is Quaternion)
				return Quaternion.SlerpUnclamped((Quaternion)from, (Quaternion)to, t);
			// Only float, int, Vector2, Vector3, Color and Quaternion values tween in this stub,
			// and any other type throws here on the first update, while HOTween also has plug-ins
			// for types such as Vector4, Rect and strings.
			throw new NotSupportedException("HOTween cannot tween a " + from.GetType().Name);
		}

		// t runs from 0 to 1 over one loop.
		static float Ease(EaseType easeType, float t)
		{
			switch (easeType) {
			case EaseType.Linear:
				return t;
			case EaseType.EaseInSine:
				return 1f - (float)Math.Cos(t * Math.PI / 2);
			case EaseType.EaseOutSine:
				return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.EaseInOutSine:
				return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case EaseType.EaseInExpo:
				return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.EaseOutExpo:
				return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			default:
				return -t * (t - 2f);
			}
		}
	}
}
