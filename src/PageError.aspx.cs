/*
 * Code-behind for the error page; Page_Load is empty, so the page shows only what its markup
 * holds.
 */
using System;
using System.Security;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;
using RALVAVEX.GRSalas.BC;

public partial class PageError : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
        {
        
        }
}
