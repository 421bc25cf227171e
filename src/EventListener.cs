/// <summary>
/// Holds a callback of any type plus a user-data object; two holders are equal when their callbacks
/// are equal and they share the same user-data reference.
/// </summary>
public class EventListener<Delegate>
{
	protected Delegate m_callback;
	protected object m_userData;

	public EventListener(){
	}

	public EventListener(Delegate callback, object userData)
	{
		m_callback = callback;
		m_userData = userData;
	}

	public override bool Equals(object obj)
	{
		EventListener<Delegate> eventListener = obj as EventListener<Delegate>;
		if(eventListener == null)
		{
			return base.Equals(obj);
		}

		return object.Equals(m_callback, eventListener.m_callback) && (m_userData == eventListener.m_userData);
	}

	public override int GetHashCode()
	{
		// The hash mixes both fields, so changing either while the listener sits in a hashed
		// collection makes it unfindable there.
		int hashCode = 23;
		if(m_callback != null)
			hashCode = (hashCode * 17) + m_callback.GetHashCode();
		if(m_userData != null)
			hashCode = (hashCode * 17) + m_userData.GetHashCode();
		return hashCode;
	}

	public Delegate GetCallback()
	{
		return m_callback;
	}
	public void SetCallback(Delegate callback)
	{
		m_callback = callback;
	}

	public object GetUserData()
	{
		return m_userData;
	}
	public void SetUserData(object userData)
	{
		m_userData = userData;
	}

}
