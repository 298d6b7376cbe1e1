/// <summary>
/// Receives API response text or error text, each tagged with its APIGateway.DataType.
/// </summary>
public interface IAPIDataProcessor {

    void ProcessAPIData(string data, APIGateway.DataType datatype);
	void APIDataErrorOccured (string errorText, APIGateway.DataType datatype);

}
