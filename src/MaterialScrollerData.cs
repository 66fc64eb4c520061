/*
 * Holds one scroller page: its index and its products, which stay null until the page has loaded.
 */
using System.Collections.Generic;
using IO.Swagger.Model;

public class MaterialScrollerData
{
    public int PageNumber;
    public List<Product> PageOfTreatments;
}
