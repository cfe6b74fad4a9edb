/*
 * Creates the built-in report categories, one creator per well-known category GUID. Initialization
 * ensures the built-in container under the report categories container and creates the category
 * only when no object with its built-in GUID exists. Failures are logged and not thrown. Each
 * nested creator supplies a localized name, description, colour and category ID to a shared helper
 * that writes them and commits the new object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Backend
{
  internal abstract class BuiltinReportCategoryCreator : BuiltinConfigObjectCreator
  {
    public override void InitializeBuiltinObject(Guid configObjectGuid)
    {
      IADsContainer container;

      // When the container cannot be ensured, error 2015 is logged and no category is created.
      try
      {
        container = BuiltinConfigObjectCreator.CreateBuiltinContainer(BackendContainerPaths.ReportCategories,
          BackendStrings.ReportCategoriesContainerDescription);
      }
      catch (Exception e)
      {
        LogCreateBuiltinObjectError(e, 2015,
          new string[] { FormattedMessageUtils.EncloseConfigObjectName("CN=Categories") });
        return;
      }

      try
      {
        // Skipping an existing GUID lets initialization run repeatedly without duplicating the
        // category, even when it was moved elsewhere under the container.
        if (!IsBuiltinObjExist(BackendContainerPaths.ReportCategories, configObjectGuid))
          this.CreateBuiltinObject(container, configObjectGuid, this.Name, null);
      }
      catch (Exception e)
      {
        LogCreateBuiltinObjectError(e, 2006,
          new string[] { this.Name });
      }
    }

    /// <summary>
    /// Each call builds a new dictionary with fresh creator instances, keyed by the built-in GUID
    /// each category is stored with.
    /// </summary>
    public static Dictionary<Guid, BuiltinConfigObjectCreator> GetBuiltinReportCategoryCreators()
    {
      return new Dictionary<Guid, BuiltinConfigObjectCreator>
      {
        {
          WellKnownBuiltinConfigObjects.ReportCategoryGuidForEveryone,
          new CategoryCreatorForEveryone()
        },
        {
          WellKnownBuiltinConfigObjects.ReportCategoryGuidSecuritySensitive,
          new CategoryCreatorSecuritySensitive()
        }
      };
    }

    private class CategoryCreatorForEveryone : BuiltinReportCategoryCreator
    {
      /// <summary>
      /// objectToRestore is not used; a restore always writes a new category from the built-in
      /// values.
      /// </summary>
      protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string name,
        IAdmObject objectToRestore)
      {
        return BuiltinReportCategoryCreator.CreateReportCategory(container, name,
          ReportStrings.CategoryDescriptionForEveryone, this.Color, configObjectGuid,
          WellKnownBuiltinConfigObjects.ReportCategoryIdForEveryone);
      }

      protected override string Name
      {
        get { return ReportStrings.CategoryNameForEveryone; }
      }

      private Color Color
      {
        get { return Color.FromArgb(255, 208, 222, 221); }
      }
    }

    private class CategoryCreatorSecuritySensitive : BuiltinReportCategoryCreator
    {
      protected override IAdmObject CreateBuiltinObject(IADsContainer container, Guid configObjectGuid, string name,
        IAdmObject objectToRestore)
      {
        return BuiltinReportCategoryCreator.CreateReportCategory(container, name,
          ReportStrings.CategoryDescriptionSecuritySensitive, this.Color, configObjectGuid,
          WellKnownBuiltinConfigObjects.ReportCategoryIdSecuritySensitive);
      }

      protected override string Name
      {
        get { return ReportStrings.CategoryNameSecuritySensitive; }
      }

      private Color Color
      {
        get { return Color.FromArgb(255, 197, 90, 17); }
      }
    }

    /// <summary>
    /// Only SetInfo persists the object, so a failure in an earlier Put leaves nothing written.
    /// </summary>
    private static IAdmObject CreateReportCategory(IADsContainer container, string name, string description,
      Color color, Guid configObjectGuid, Guid categoryId)
    {
      string rdn = String.Format(CultureInfo.InvariantCulture, "CN={0}", name);
      IAdmReportCategory res = (IAdmReportCategory)container.Create("adm-ReportCategory", rdn);
      res.Put(Ldap.AttributeNames.Description, description);
      // ToArgb packs alpha, red, green and blue into one int.
      res.Color = color.ToArgb();
      res.Put("adm-ObjectID", categoryId.ToByteArray());
      // This is the attribute that IsBuiltinObjExist and the restore search match on.
      res.Put(Ldap.AttributeNames.AdmBuiltinObjectGuid, configObjectGuid.ToByteArray());
      res.SetInfo();

      return (IAdmObject)res;
    }
  }
}
