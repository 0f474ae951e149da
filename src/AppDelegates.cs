namespace SelleDor
{
    /// <summary>
    /// Runs when a job (a login, an alert, a page load) has finished.
    /// </summary>
    public delegate void jobCompletion();

    /// <summary>
    /// Takes the JSON text that a page script returned.
    /// </summary>
    public delegate void retrievedJSONDelegate(string json);

    /// <summary>
    /// Takes a page script's result as the web view answers it.
    /// </summary>
    public delegate void getJavascriptResultDelegate(string result);
}
