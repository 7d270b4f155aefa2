/*
 * Experience with no visible content whose activation performs its redirect through the reactor.
 * Create makes an empty, inactive GameObject under the target and hands it to
 * HandleExperienceCreated, which continues the base preparation. DoActivate then calls
 * Reactor.Redirect with the stored redirect string and id. It needs no downloads, and its tracking
 * name appends the redirect's type prefix to the base name.
 */
using System;
using JetBrains.Annotations;
using UI.Cards;
using Utilities;
using Utilities.Extensions;
using UnityEngine;

using Targets.AR;

public class RedirectExperience : AExperience {
    public string redirect;

    private string experienceName = string.Empty;

    public override string ExperienceName
    {
        get
        {
            if (string.IsNullOrEmpty(experienceName))
            {
                string t;
                GetRedirectType(this.redirect, out t);
                experienceName = $"{base.ExperienceName}: {t}";
            }

            return experienceName;
        }
    }

    [CanBeNull]
    public override string Redirect
    {
        get
        {
            return redirect;
        }
    }

    public override string[] Downloads {
        get { return new string[0]; }
    }

    #region constructor

    public RedirectExperience() {

    }

    public RedirectExperience(string id, string redirect) {
        this.id = id;
        this.redirect = redirect;

    }
    #endregion constructor

    #region overrides

    public static void GetRedirectType(string redirect, out string type)
    {
        if (string.IsNullOrEmpty(redirect))
        {
            type = null;
            return;
        }

        var split = redirect.Split("://".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        type = split != null && split.Length > 0 ? split[0] : null;
    }

    public static void GetRedirectType(string redirect, out string type, out string chapter) {
        if(string.IsNullOrEmpty(redirect)) {
            type = null;
            chapter = null;
            Utilities.Log.Error("RedirectExperience: GetRedirectType: redirect path was null");
            return;
        }

        var split = redirect.Split("://".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        type = split != null && split.Length > 0 ? split[0] : null;
        chapter = split != null && split.Length > 1 ? split[1] : null;
    }

    protected override void DoDestory()
    {

    }    

    protected override void DoActivate() {
        Reactor.Redirect(redirect, id);
    }

    #endregion


    #region implementation

    protected override void Create() {   
		var experienceGO = new GameObject("Redirect Experience: " + redirect);
        experienceGO.transform.parent = targetGameObject.transform;
        // Created inactive because the base Activate only runs DoActivate when the object is
        // missing or inactive.
        experienceGO.SetActive(false);
        HandleExperienceCreated(experienceGO);
    }
    #endregion implementation
}
