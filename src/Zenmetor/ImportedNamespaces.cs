// Namespaces of the maker's libraries that first-commit files import but take no type from: every type those files
// use lives in another namespace (gaps/undeclared-usings.tsv lists the imports as maybe-needed). They are declared
// here, empty, so that the imports resolve:
//   zenmetor.Gluon.Actions   - Services/Play.MailAndEventRewards.cs
//   zenmetor.PolyMail        - ANM_Wrapper.cs, ACS_Wrapper.cs, ASocial_Wrapper.cs
//   zenmetor.Downloader      - ANM_Wrapper.cs, ACS_Wrapper.cs, ASocial_Wrapper.cs
//   zenmetor.Kommon.Logging  - Services/GameAnalytics.cs

namespace zenmetor.Gluon.Actions
{
}

namespace zenmetor.PolyMail
{
}

namespace zenmetor.Downloader
{
}

namespace zenmetor.Kommon.Logging
{
}
