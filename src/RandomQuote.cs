/// <summary>
/// Holds a quote's text together with the name it is attributed to.
/// </summary>
public class RandomQuote
{
    public string Quote;

    public string Author;

    public RandomQuote(string quote, string author)
    {
        this.Quote = quote;
        this.Author = author;
    }
}
