/*
 * Keeps a user's TOTP enrollments as values of a multi-valued string attribute on the user's
 * extending object rather than on the user itself. Reads never create the extending object and
 * return empty results when it is missing; each value is parsed and serialized with the user's
 * object GUID. All writes go through SaveEnrollments, which turns the enrollments into one
 * attribute modification of the given kind and saves it on the extending object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

#nullable disable
namespace Daldalio.Adaxes.Adsi;

internal class TotpUserDecorator : AdmObjectDecorator
{
    private const string propertyName = "adm-TotpEnrollmentInfo";

    public TotpUserDecorator(AdmObject admObject, IAdmObject extendingObject = null)
        : base(admObject, extendingObject)
    {
    }

    protected override string[] GetExtendingObjectPreloadProperties()
    {
        return ["adm-TotpEnrollmentInfo"];
    }

    public bool IsTotpEnrolled()
    {
        IAdmObject extendingObject = GetExtendingObject(createIfNotExist: false);
        if (extendingObject == null)
        {
            return false;
        }
        // Only the attribute's presence is checked, so this can be true while GetAllEnrollments
        // returns nothing, when no value parses.
        return extendingObject.DoesAttributeExist("adm-TotpEnrollmentInfo");
    }

    public TotpEnrollmentInfo GetAppEnrollment(ADM_TOTPENROLLMENTAPPLICATION_ENUM application)
    {
        // Returns the first enrollment for the application, or null when none matches.
        foreach (TotpEnrollmentInfo allEnrollment in GetAllEnrollments())
        {
            if (allEnrollment.Application == application)
            {
                return allEnrollment;
            }
        }
        return null;
    }

    public IList<TotpEnrollmentInfo> GetAllEnrollments()
    {
        IAdmObject extendingObject = GetExtendingObject(createIfNotExist: false);
        if (extendingObject == null)
        {
            return Array.Empty<TotpEnrollmentInfo>();
        }
        string[] attributeValues = extendingObject.GetAttributeValues<string>("adm-TotpEnrollmentInfo");
        if (attributeValues == null)
        {
            return Array.Empty<TotpEnrollmentInfo>();
        }
        List<TotpEnrollmentInfo> list = new List<TotpEnrollmentInfo>(attributeValues.Length);
        for (int i = 0; i < attributeValues.Length; i++)
        {
            // Values that fail to parse are skipped silently.
            if (TotpEnrollmentInfo.TryParse(attributeValues[i], base.AdmObject.ObjectInfo.ObjectGuid, out var result))
            {
                list.Add(result);
            }
        }
        return list;
    }

    public void AddEnrollment(TotpEnrollmentInfo enrollment)
    {
        SaveEnrollments([enrollment], ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND);
    }

    public void DeleteEnrollmentInfo(TotpEnrollmentInfo enrollment)
    {
        SaveEnrollments([enrollment], ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE);
    }

    public void DeleteEnrollmentInfo(IList<TotpEnrollmentInfo> enrollments)
    {
        SaveEnrollments(enrollments, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE);
    }

    public void ClearEnrollments()
    {
        // Clear sends an empty value set and removes all enrollments at once.
        SaveEnrollments(Array.Empty<TotpEnrollmentInfo>(), ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR);
    }

    private void SaveEnrollments(IEnumerable<TotpEnrollmentInfo> enrollments, ADS_PROPERTY_OPERATION_ENUM controlCode)
    {
        object[] values = enrollments.Select((TotpEnrollmentInfo x) => x.Serialize(base.AdmObject.ObjectInfo.ObjectGuid)).ToArray();
        // Clearing or deleting with no extending object has nothing to remove, so it returns
        // without saving; appending always goes on to save.
        if (controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR || controlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
        {
            if (GetExtendingObject(createIfNotExist: false) == null)
            {
                return;
            }
        }
        ModificationsBuilder modificationsBuilder = new ModificationsBuilder();
        modificationsBuilder.Add("adm-TotpEnrollmentInfo", controlCode, values);
        SaveSyncExtendingObjectModifications(modificationsBuilder.GetResult());
    }
}
