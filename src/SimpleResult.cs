/// <summary>
/// Minimal outcome holding a success flag and its accompanying text.
/// </summary>
public class SimpleResult {
	
	public bool 	is_success;
	public string	result_text;
}
