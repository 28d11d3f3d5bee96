/*
 * The result of a business call. Messages stays null unless a caller sets it.
 */
using System.Collections.Generic;
using System.Data;

namespace FT.GenericBL
{
    public class GenericResponse
    {
        public bool ResponseStatus { get; set; }
        public DataSet ResponseDataset { get; set; }
        public List<string> Messages { get; set; }
    }
}
