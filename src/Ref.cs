/// <summary>
/// Mutable box around a reference, so several holders can share one changeable value.
/// </summary>
public class Ref<T> where T : class
{
	private T _value;

	public Ref()
	{
		_value = default;
	}

	public Ref(T value)
	{
		_value = value;
	}

	public T Value
	{
		get { return _value; }
		set { _value = value; }
	}

	//암시적으로 Ref 타입을 T타입으로 피변환가능하게 만듬.
	public static implicit operator T(Ref<T> r)
	{
		// Passing a null Ref here throws, since the field is read without a check.
		return r._value;
	}
	//암시적으로 T타입을 Ref타입으로 피변환가능하게 만듬.
	public static implicit operator Ref<T>(T value)
	{
		return new Ref<T>(value);
	}


}
