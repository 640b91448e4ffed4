public class ReactorBase
{
	protected static System.Action<string> _logger;
    public static System.Action<string> logger
    {
        get
        {
            lock(sync)
            {
                return _logger;
            }
        }
        set
        {
            lock(sync)
            {
                _logger = value;
            }
        }
    }
	
	/// <summary>
	/// Guards _logger; the logger property takes this lock on every access.
	/// </summary>
	protected static object sync = new object();
}
