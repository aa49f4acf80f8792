/*
 * Picks one localized template string from Resources.Trial.ResData for each of twenty dialog
 * kinds, chosen by a language code passed in as text. Each method works the same way. It runs an
 * exact string switch over the same fourteen codes and returns the property whose name ends in the
 * matched code. Any input that matches no case gets the property ending in 0. No method reads or
 * writes any field, so the methods need no setup, can be called in any order and give the same
 * result for the same input. The code lists are repeated in each method rather than shared, so a
 * code added to only one method leaves every other dialog on its 0 template for that code.
 */
using System;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.Win32;
using EnvDTE80;

namespace ObroVik.Installer
{
  internal partial class VDProjToWiXConverter : IDisposable
  {
    internal partial class VSDialog
    {
      /// <summary>
      /// Returns a register dialog template for the given code by name suffix. For example, "1031"
      /// returns RegisterDlg1031, while "1034", which has no case, returns RegisterDlg0.
      /// </summary>
      private string GetVsdRegisterDialog(string language)
      {
        // The switch compares whole strings by ordinal equality, so the code must be bare digits.
        // Inputs such as " 1033", "01033" or "1033.0" match nothing and take the default branch. A
        // null argument also goes to default, because no case here is null, so nothing is thrown.
        switch (language)
        {
          // The fourteen cases appear in this same order in every method of this class. Keep them
          // in step when adding or removing a code so that all dialogs of one build resolve the
          // same set of codes.
          case "1028":
            return Resources.Trial.ResData.RegisterDlg1028;
          case "1029":
            return Resources.Trial.ResData.RegisterDlg1029;
          case "1031":
            return Resources.Trial.ResData.RegisterDlg1031;
          case "1033":
            return Resources.Trial.ResData.RegisterDlg1033;
          case "1036":
            return Resources.Trial.ResData.RegisterDlg1036;
          case "1040":
            return Resources.Trial.ResData.RegisterDlg1040;
          case "1041":
            return Resources.Trial.ResData.RegisterDlg1041;
          case "1042":
            return Resources.Trial.ResData.RegisterDlg1042;
          case "1045":
            return Resources.Trial.ResData.RegisterDlg1045;
          case "1046":
            return Resources.Trial.ResData.RegisterDlg1046;
          case "1049":
            return Resources.Trial.ResData.RegisterDlg1049;
          case "1055":
            return Resources.Trial.ResData.RegisterDlg1055;
          // 2052 and 3082 are the only codes here above 2000; the other twelve lie between 1028
          // and 1055. A range check in place of these cases would wrongly accept the gaps, such as
          // 1030.
          case "2052":
            return Resources.Trial.ResData.RegisterDlg2052;
          case "3082":
            return Resources.Trial.ResData.RegisterDlg3082;
          default:
            // Unmatched input lands here, including the empty string and null, so the method
            // always returns a ResData property and never fails on its argument.
            return Resources.Trial.ResData.RegisterDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdCustomerInfoDialog(string language)
      {
        // Returns a customer information template by the same rule. Tracing "2052" gives
        // CustomerInfoDlg2052. "3081", one below a listed code, has no case and returns
        // CustomerInfoDlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.CustomerInfoDlg1028;
          case "1029":
            return Resources.Trial.ResData.CustomerInfoDlg1029;
          case "1031":
            return Resources.Trial.ResData.CustomerInfoDlg1031;
          case "1033":
            // A numeric code must be turned into plain digits before the call. The int 1033 as
            // "1033" reaches this case, but a padded or grouped form does not.
            return Resources.Trial.ResData.CustomerInfoDlg1033;
          case "1036":
            return Resources.Trial.ResData.CustomerInfoDlg1036;
          case "1040":
            return Resources.Trial.ResData.CustomerInfoDlg1040;
          case "1041":
            return Resources.Trial.ResData.CustomerInfoDlg1041;
          case "1042":
            return Resources.Trial.ResData.CustomerInfoDlg1042;
          case "1045":
            return Resources.Trial.ResData.CustomerInfoDlg1045;
          case "1046":
            return Resources.Trial.ResData.CustomerInfoDlg1046;
          case "1049":
            return Resources.Trial.ResData.CustomerInfoDlg1049;
          case "1055":
            return Resources.Trial.ResData.CustomerInfoDlg1055;
          case "2052":
            return Resources.Trial.ResData.CustomerInfoDlg2052;
          case "3082":
            return Resources.Trial.ResData.CustomerInfoDlg3082;
          default:
            // The fallback name uses suffix 0 rather than a real code. Renaming that resource
            // breaks this branch for every unlisted input.
            return Resources.Trial.ResData.CustomerInfoDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsd2ButtonDialog(string language)
      {
        // Returns a template with the 2 button name for the code. "1046" gives
        // Custom2ButtonDlg1046, and "1047" falls through to Custom2ButtonDlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.Custom2ButtonDlg1028;
          case "1029":
            return Resources.Trial.ResData.Custom2ButtonDlg1029;
          case "1031":
            return Resources.Trial.ResData.Custom2ButtonDlg1031;
          case "1033":
            return Resources.Trial.ResData.Custom2ButtonDlg1033;
          case "1036":
            return Resources.Trial.ResData.Custom2ButtonDlg1036;
          case "1040":
            return Resources.Trial.ResData.Custom2ButtonDlg1040;
          case "1041":
            return Resources.Trial.ResData.Custom2ButtonDlg1041;
          case "1042":
            return Resources.Trial.ResData.Custom2ButtonDlg1042;
          case "1045":
            return Resources.Trial.ResData.Custom2ButtonDlg1045;
          case "1046":
            return Resources.Trial.ResData.Custom2ButtonDlg1046;
          case "1049":
            return Resources.Trial.ResData.Custom2ButtonDlg1049;
          case "1055":
            return Resources.Trial.ResData.Custom2ButtonDlg1055;
          case "2052":
            return Resources.Trial.ResData.Custom2ButtonDlg2052;
          case "3082":
            return Resources.Trial.ResData.Custom2ButtonDlg3082;
          default:
            // Any string outside the fourteen listed, the empty string included, returns this 0
            // template.
            return Resources.Trial.ResData.Custom2ButtonDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsd3ButtonDialog(string language)
      {
        // Returns the 3 button template with the same codes and fallback as the 2 button method.
        // "1042" gives Custom3ButtonDlg1042, and "1043" gives Custom3ButtonDlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.Custom3ButtonDlg1028;
          case "1029":
            return Resources.Trial.ResData.Custom3ButtonDlg1029;
          case "1031":
            return Resources.Trial.ResData.Custom3ButtonDlg1031;
          case "1033":
            return Resources.Trial.ResData.Custom3ButtonDlg1033;
          case "1036":
            return Resources.Trial.ResData.Custom3ButtonDlg1036;
          case "1040":
            return Resources.Trial.ResData.Custom3ButtonDlg1040;
          case "1041":
            return Resources.Trial.ResData.Custom3ButtonDlg1041;
          case "1042":
            return Resources.Trial.ResData.Custom3ButtonDlg1042;
          case "1045":
            return Resources.Trial.ResData.Custom3ButtonDlg1045;
          case "1046":
            return Resources.Trial.ResData.Custom3ButtonDlg1046;
          case "1049":
            return Resources.Trial.ResData.Custom3ButtonDlg1049;
          case "1055":
            return Resources.Trial.ResData.Custom3ButtonDlg1055;
          case "2052":
            return Resources.Trial.ResData.Custom3ButtonDlg2052;
          case "3082":
            return Resources.Trial.ResData.Custom3ButtonDlg3082;
          default:
            // Because this default is always reached for unknown codes, a caller cannot tell from
            // the result whether its code was matched unless it checks the code itself.
            return Resources.Trial.ResData.Custom3ButtonDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsd4ButtonDialog(string language)
      {
        // Returns the 4 button template. Input "1055" gives Custom4ButtonDlg1055. Lowercase or
        // spaced variants are impossible for pure digits, but surrounding spaces still miss every
        // case.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.Custom4ButtonDlg1028;
          case "1029":
            return Resources.Trial.ResData.Custom4ButtonDlg1029;
          case "1031":
            return Resources.Trial.ResData.Custom4ButtonDlg1031;
          case "1033":
            return Resources.Trial.ResData.Custom4ButtonDlg1033;
          case "1036":
            return Resources.Trial.ResData.Custom4ButtonDlg1036;
          case "1040":
            return Resources.Trial.ResData.Custom4ButtonDlg1040;
          case "1041":
            return Resources.Trial.ResData.Custom4ButtonDlg1041;
          case "1042":
            return Resources.Trial.ResData.Custom4ButtonDlg1042;
          case "1045":
            return Resources.Trial.ResData.Custom4ButtonDlg1045;
          case "1046":
            return Resources.Trial.ResData.Custom4ButtonDlg1046;
          case "1049":
            return Resources.Trial.ResData.Custom4ButtonDlg1049;
          case "1055":
            return Resources.Trial.ResData.Custom4ButtonDlg1055;
          case "2052":
            return Resources.Trial.ResData.Custom4ButtonDlg2052;
          case "3082":
            return Resources.Trial.ResData.Custom4ButtonDlg3082;
          default:
            // Fallback for the 4 button template when no case matches.
            return Resources.Trial.ResData.Custom4ButtonDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdCustomCheck1Dialog(string language)
      {
        // Returns the first check template for the code. For example, "1049" gives
        // CustomCheck1Dlg1049, and "1048" gives CustomCheck1Dlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.CustomCheck1Dlg1028;
          case "1029":
            return Resources.Trial.ResData.CustomCheck1Dlg1029;
          case "1031":
            return Resources.Trial.ResData.CustomCheck1Dlg1031;
          case "1033":
            return Resources.Trial.ResData.CustomCheck1Dlg1033;
          case "1036":
            return Resources.Trial.ResData.CustomCheck1Dlg1036;
          case "1040":
            return Resources.Trial.ResData.CustomCheck1Dlg1040;
          case "1041":
            return Resources.Trial.ResData.CustomCheck1Dlg1041;
          case "1042":
            return Resources.Trial.ResData.CustomCheck1Dlg1042;
          case "1045":
            return Resources.Trial.ResData.CustomCheck1Dlg1045;
          case "1046":
            return Resources.Trial.ResData.CustomCheck1Dlg1046;
          case "1049":
            return Resources.Trial.ResData.CustomCheck1Dlg1049;
          case "1055":
            return Resources.Trial.ResData.CustomCheck1Dlg1055;
          case "2052":
            return Resources.Trial.ResData.CustomCheck1Dlg2052;
          case "3082":
            return Resources.Trial.ResData.CustomCheck1Dlg3082;
          default:
            // An unlisted or null code returns CustomCheck1Dlg0 here.
            return Resources.Trial.ResData.CustomCheck1Dlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdCustomCheck2Dialog(string language)
      {
        // Returns the second check template. "1040" maps to CustomCheck2Dlg1040, and "1039" maps
        // to CustomCheck2Dlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.CustomCheck2Dlg1028;
          case "1029":
            return Resources.Trial.ResData.CustomCheck2Dlg1029;
          case "1031":
            return Resources.Trial.ResData.CustomCheck2Dlg1031;
          case "1033":
            return Resources.Trial.ResData.CustomCheck2Dlg1033;
          case "1036":
            return Resources.Trial.ResData.CustomCheck2Dlg1036;
          case "1040":
            return Resources.Trial.ResData.CustomCheck2Dlg1040;
          case "1041":
            return Resources.Trial.ResData.CustomCheck2Dlg1041;
          case "1042":
            return Resources.Trial.ResData.CustomCheck2Dlg1042;
          case "1045":
            return Resources.Trial.ResData.CustomCheck2Dlg1045;
          case "1046":
            return Resources.Trial.ResData.CustomCheck2Dlg1046;
          case "1049":
            return Resources.Trial.ResData.CustomCheck2Dlg1049;
          case "1055":
            return Resources.Trial.ResData.CustomCheck2Dlg1055;
          case "2052":
            return Resources.Trial.ResData.CustomCheck2Dlg2052;
          case "3082":
            return Resources.Trial.ResData.CustomCheck2Dlg3082;
          default:
            // If a resource for a new code is added without a case in this switch, that code still
            // reaches this default.
            return Resources.Trial.ResData.CustomCheck2Dlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdCustomCheck3Dialog(string language)
      {
        // Returns the third check template. "1028" gives CustomCheck3Dlg1028, and "1027" gives
        // CustomCheck3Dlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.CustomCheck3Dlg1028;
          case "1029":
            return Resources.Trial.ResData.CustomCheck3Dlg1029;
          case "1031":
            return Resources.Trial.ResData.CustomCheck3Dlg1031;
          case "1033":
            return Resources.Trial.ResData.CustomCheck3Dlg1033;
          case "1036":
            return Resources.Trial.ResData.CustomCheck3Dlg1036;
          case "1040":
            return Resources.Trial.ResData.CustomCheck3Dlg1040;
          case "1041":
            return Resources.Trial.ResData.CustomCheck3Dlg1041;
          case "1042":
            return Resources.Trial.ResData.CustomCheck3Dlg1042;
          case "1045":
            return Resources.Trial.ResData.CustomCheck3Dlg1045;
          case "1046":
            return Resources.Trial.ResData.CustomCheck3Dlg1046;
          case "1049":
            return Resources.Trial.ResData.CustomCheck3Dlg1049;
          case "1055":
            return Resources.Trial.ResData.CustomCheck3Dlg1055;
          case "2052":
            return Resources.Trial.ResData.CustomCheck3Dlg2052;
          case "3082":
            return Resources.Trial.ResData.CustomCheck3Dlg3082;
          default:
            // Shared fallback for the third check template, used for every code not listed above.
            return Resources.Trial.ResData.CustomCheck3Dlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdCustomText1Dialog(string language)
      {
        // Returns the first text template for the code. "1036" resolves to CustomText1Dlg1036, and
        // "1037" resolves to CustomText1Dlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.CustomText1Dlg1028;
          case "1029":
            return Resources.Trial.ResData.CustomText1Dlg1029;
          case "1031":
            return Resources.Trial.ResData.CustomText1Dlg1031;
          case "1033":
            return Resources.Trial.ResData.CustomText1Dlg1033;
          case "1036":
            return Resources.Trial.ResData.CustomText1Dlg1036;
          case "1040":
            return Resources.Trial.ResData.CustomText1Dlg1040;
          case "1041":
            return Resources.Trial.ResData.CustomText1Dlg1041;
          case "1042":
            return Resources.Trial.ResData.CustomText1Dlg1042;
          case "1045":
            return Resources.Trial.ResData.CustomText1Dlg1045;
          case "1046":
            return Resources.Trial.ResData.CustomText1Dlg1046;
          case "1049":
            return Resources.Trial.ResData.CustomText1Dlg1049;
          case "1055":
            return Resources.Trial.ResData.CustomText1Dlg1055;
          case "2052":
            return Resources.Trial.ResData.CustomText1Dlg2052;
          case "3082":
            return Resources.Trial.ResData.CustomText1Dlg3082;
          default:
            // Reached for null, empty or unlisted codes, so the result is never left unset.
            return Resources.Trial.ResData.CustomText1Dlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdCustomText2Dialog(string language)
      {
        // Returns the second text template. "1041" gives CustomText2Dlg1041, and "1044" has no
        // case and gives CustomText2Dlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.CustomText2Dlg1028;
          case "1029":
            return Resources.Trial.ResData.CustomText2Dlg1029;
          case "1031":
            return Resources.Trial.ResData.CustomText2Dlg1031;
          case "1033":
            return Resources.Trial.ResData.CustomText2Dlg1033;
          case "1036":
            return Resources.Trial.ResData.CustomText2Dlg1036;
          case "1040":
            return Resources.Trial.ResData.CustomText2Dlg1040;
          case "1041":
            return Resources.Trial.ResData.CustomText2Dlg1041;
          case "1042":
            return Resources.Trial.ResData.CustomText2Dlg1042;
          case "1045":
            return Resources.Trial.ResData.CustomText2Dlg1045;
          case "1046":
            return Resources.Trial.ResData.CustomText2Dlg1046;
          case "1049":
            return Resources.Trial.ResData.CustomText2Dlg1049;
          case "1055":
            return Resources.Trial.ResData.CustomText2Dlg1055;
          case "2052":
            return Resources.Trial.ResData.CustomText2Dlg2052;
          case "3082":
            return Resources.Trial.ResData.CustomText2Dlg3082;
          default:
            // Fallback for the second text template.
            return Resources.Trial.ResData.CustomText2Dlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdCustomText3Dialog(string language)
      {
        // Returns the third text template. "3082" gives CustomText3Dlg3082. "3083" gives
        // CustomText3Dlg0, since matching is exact and not by range.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.CustomText3Dlg1028;
          case "1029":
            return Resources.Trial.ResData.CustomText3Dlg1029;
          case "1031":
            return Resources.Trial.ResData.CustomText3Dlg1031;
          case "1033":
            return Resources.Trial.ResData.CustomText3Dlg1033;
          case "1036":
            return Resources.Trial.ResData.CustomText3Dlg1036;
          case "1040":
            return Resources.Trial.ResData.CustomText3Dlg1040;
          case "1041":
            return Resources.Trial.ResData.CustomText3Dlg1041;
          case "1042":
            return Resources.Trial.ResData.CustomText3Dlg1042;
          case "1045":
            return Resources.Trial.ResData.CustomText3Dlg1045;
          case "1046":
            return Resources.Trial.ResData.CustomText3Dlg1046;
          case "1049":
            return Resources.Trial.ResData.CustomText3Dlg1049;
          case "1055":
            return Resources.Trial.ResData.CustomText3Dlg1055;
          case "2052":
            return Resources.Trial.ResData.CustomText3Dlg2052;
          case "3082":
            return Resources.Trial.ResData.CustomText3Dlg3082;
          default:
            // Every code other than the fourteen cases ends here with CustomText3Dlg0.
            return Resources.Trial.ResData.CustomText3Dlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminWelcomeDialog(string language)
      {
        // Returns the admin welcome template. This method and the admin methods below it use the
        // same fourteen codes as the user dialogs above, so one code localizes both groups. "1045"
        // gives AdminWelcomeDlg1045.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.AdminWelcomeDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminWelcomeDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminWelcomeDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminWelcomeDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminWelcomeDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminWelcomeDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminWelcomeDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminWelcomeDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminWelcomeDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminWelcomeDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminWelcomeDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminWelcomeDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminWelcomeDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminWelcomeDlg3082;
          default:
            // An unlisted code returns AdminWelcomeDlg0 even when the user dialog methods are
            // given the same code.
            return Resources.Trial.ResData.AdminWelcomeDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminProgressDialog(string language)
      {
        // Returns the admin progress template. "1029" gives AdminProgressDlg1029, and "1030" gives
        // AdminProgressDlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.AdminProgressDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminProgressDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminProgressDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminProgressDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminProgressDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminProgressDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminProgressDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminProgressDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminProgressDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminProgressDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminProgressDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminProgressDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminProgressDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminProgressDlg3082;
          default:
            // Fallback for the admin progress template.
            return Resources.Trial.ResData.AdminProgressDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminFinishedDialog(string language)
      {
        // Returns the admin finished template. "1033" gives AdminFinishedDlg1033. An empty string
        // gives AdminFinishedDlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.AdminFinishedDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminFinishedDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminFinishedDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminFinishedDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminFinishedDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminFinishedDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminFinishedDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminFinishedDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminFinishedDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminFinishedDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminFinishedDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminFinishedDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminFinishedDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminFinishedDlg3082;
          default:
            // Default branch for the admin finished template, covering null and unknown codes
            // alike.
            return Resources.Trial.ResData.AdminFinishedDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminConfirmDialog(string language)
      {
        // Returns the admin confirm template. "2052" gives AdminConfirmDlg2052, and "2051" gives
        // AdminConfirmDlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.AdminConfirmDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminConfirmDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminConfirmDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminConfirmDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminConfirmDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminConfirmDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminConfirmDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminConfirmDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminConfirmDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminConfirmDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminConfirmDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminConfirmDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminConfirmDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminConfirmDlg3082;
          default:
            // Fallback for the admin confirm template.
            return Resources.Trial.ResData.AdminConfirmDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminFolderDialog(string language)
      {
        // Returns the admin folder template. "1031" gives AdminFolderDlg1031, and "1032" gives
        // AdminFolderDlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.AdminFolderDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminFolderDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminFolderDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminFolderDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminFolderDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminFolderDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminFolderDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminFolderDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminFolderDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminFolderDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminFolderDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminFolderDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminFolderDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminFolderDlg3082;
          default:
            // Any code without a case here returns AdminFolderDlg0.
            return Resources.Trial.ResData.AdminFolderDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminLicenseDialog(string language)
      {
        // Returns the admin license template. "1042" gives AdminLicenseDlg1042, and "1034" gives
        // AdminLicenseDlg0.
        switch (language)
        {
          case "1028":
            return Resources.Trial.ResData.AdminLicenseDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminLicenseDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminLicenseDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminLicenseDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminLicenseDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminLicenseDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminLicenseDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminLicenseDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminLicenseDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminLicenseDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminLicenseDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminLicenseDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminLicenseDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminLicenseDlg3082;
          default:
            // Fallback for the admin license template.
            return Resources.Trial.ResData.AdminLicenseDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminReadmeDialog(string language)
      {
        // The admin readme template has its own resources, whose dialog id is AdminReadmeForm.
        switch (language)
        {
          // The same fourteen codes apply here as in the user dialog methods. Trace "1028" to
          // AdminReadmeDlg1028, and "1026" to the default.
          case "1028":
            return Resources.Trial.ResData.AdminReadmeDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminReadmeDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminReadmeDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminReadmeDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminReadmeDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminReadmeDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminReadmeDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminReadmeDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminReadmeDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminReadmeDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminReadmeDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminReadmeDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminReadmeDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminReadmeDlg3082;
          // The neutral admin readme template is the fallback.
          default:
            // A null or empty code also returns this value, since the switch has no case for
            // either.
            return Resources.Trial.ResData.AdminReadmeDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminWebFolderDialog(string language)
      {
        // The admin web folder template has its own resources, whose dialog id is AdminWebFolderForm.
        switch (language)
        {
          // Matching is exact, as elsewhere. "1046" returns AdminWebFolderDlg1046, and "1046 "
          // with a trailing space falls to the default.
          case "1028":
            return Resources.Trial.ResData.AdminWebFolderDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminWebFolderDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminWebFolderDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminWebFolderDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminWebFolderDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminWebFolderDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminWebFolderDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminWebFolderDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminWebFolderDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminWebFolderDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminWebFolderDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminWebFolderDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminWebFolderDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminWebFolderDlg3082;
          // The neutral admin web folder template is the fallback.
          default:
            // Any code left out of the list above reaches this return.
            return Resources.Trial.ResData.AdminWebFolderDlg0;
        }
      }
      //--------------------------------------------------------------
      private string GetVsdAdminSplashDialog(string language)
      {
        // The admin splash template has its own resources, whose dialog id is AdminSplashForm.
        switch (language)
        {
          // "1055" returns AdminSplashDlg1055, and "1056" has no case and reaches the default
          // below.
          case "1028":
            return Resources.Trial.ResData.AdminSplashDlg1028;
          case "1029":
            return Resources.Trial.ResData.AdminSplashDlg1029;
          case "1031":
            return Resources.Trial.ResData.AdminSplashDlg1031;
          case "1033":
            return Resources.Trial.ResData.AdminSplashDlg1033;
          case "1036":
            return Resources.Trial.ResData.AdminSplashDlg1036;
          case "1040":
            return Resources.Trial.ResData.AdminSplashDlg1040;
          case "1041":
            return Resources.Trial.ResData.AdminSplashDlg1041;
          case "1042":
            return Resources.Trial.ResData.AdminSplashDlg1042;
          case "1045":
            return Resources.Trial.ResData.AdminSplashDlg1045;
          case "1046":
            return Resources.Trial.ResData.AdminSplashDlg1046;
          case "1049":
            return Resources.Trial.ResData.AdminSplashDlg1049;
          case "1055":
            return Resources.Trial.ResData.AdminSplashDlg1055;
          case "2052":
            return Resources.Trial.ResData.AdminSplashDlg2052;
          case "3082":
            return Resources.Trial.ResData.AdminSplashDlg3082;
          // The neutral admin splash template is the fallback.
          default:
            // Null and empty inputs also end here, so this method, like the others in the class,
            // returns a ResData value for every argument.
            return Resources.Trial.ResData.AdminSplashDlg0;
        }
      }
      //--------------------------------------------------------------

    }
    //--------------------------------------------------------------
  }
}
