/*
 * Wraps MessageBox.Show in overloads that fix the icon for each kind of dialog: error,
 * information, question or warning. When an overload is not given a title or buttons, it fills in
 * a default title and OK or Yes/No buttons. Every overload goes through ShowDialog, so a change
 * there affects all dialogs. The question overloads turn the clicked button into a bool rather
 * than returning the DialogResult.
 */
using QuariRo.Common.AndromedaConfig;
using System.Windows.Forms;

namespace QuariRo.Common
{
  public static class DialogsHelper
  {
    /// <summary>
    /// The default titles are static readonly, so they are read from the locale ini file once, when
    /// the class is first initialized; a later change to the file is not picked up until restart.
    /// </summary>
    public static readonly string TitleError = AndlocaleIniFile.Instance.ReadValue("DLG_TITLE_ERROR", "Ошибка");
    public static readonly string TitleInfo = AndlocaleIniFile.Instance.ReadValue("DLG_TITLE_INFO", "Информация");
    public static readonly string TitleQuestion = AndlocaleIniFile.Instance.ReadValue("DLG_TITLE_QUESTION", "Запрос");
    public static readonly string TitleWarning = AndlocaleIniFile.Instance.ReadValue("DLG_TITLE_WARN", "Внимание");

    public static DialogResult ShowCustom(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return ShowDialog(text, title, buttons, icon);
    }

    public static DialogResult ShowError(string text, string title, MessageBoxButtons buttons)
    {
      return ShowDialog(text, title, buttons, MessageBoxIcon.Error);
    }

    public static DialogResult ShowError(string text, string title)
    {
      return ShowDialog(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static DialogResult ShowError(string text)
    {
      return ShowDialog(text, TitleError, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static DialogResult ShowMessage(string text)
    {
      return ShowDialog(text, TitleInfo, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public static DialogResult ShowMessage(string text, string title)
    {
      return ShowDialog(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public static DialogResult ShowMessage(string text, string title, MessageBoxButtons buttons)
    {
      return ShowDialog(text, title, buttons, MessageBoxIcon.Information);
    }

    /// <summary>
    /// True only when the clicked button equals defaultResult. For example, with OKCancel and
    /// defaultResult OK, clicking OK gives true and Cancel gives false.
    /// </summary>
    public static bool ShowQuestion(string text, string title, MessageBoxButtons buttons, DialogResult defaultResult)
    {
      return ShowDialog(text, title, buttons, MessageBoxIcon.Question) == defaultResult;
    }

    public static bool ShowQuestion(string text, string title)
    {
      // True only for Yes; No gives false.
      return ShowDialog(text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }

    public static bool ShowQuestion(string text)
    {
      return ShowDialog(text, TitleQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }

    public static DialogResult ShowWarning(string text, string title, MessageBoxButtons buttons)
    {
      return ShowDialog(text, title, buttons, MessageBoxIcon.Warning);
    }

    public static DialogResult ShowWarning(string text, string title)
    {
      return ShowDialog(text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static DialogResult ShowWarning(string text)
    {
      return ShowDialog(text, TitleWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    private static DialogResult ShowDialog(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return MessageBox.Show(text, title, buttons, icon);
    }
  }
}
