/*
 * Plain data classes for accounts, login tokens, error replies, uploads, news and points. Each
 * carries Preserve(AllMembers = true) so the Xamarin linker keeps members reached only by
 * reflection, such as by a serializer. AuthParam bundles credentials and profile fields into one
 * request shape. AspNetUserProfile nests an AspNetUser and holds the point totals that GiftItem
 * checks prize costs against. Point owns a set of RedeemPoint records.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Solrebex.Shared
{
    /// <summary>
    /// One parameter bag shared by account requests; nothing here validates or links its fields,
    /// and any of them may be left null.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AuthParam
    {
        public AspNetUserProfile AspNetUserProfile { get; set; }
        public AspNetUser AspNetUser { get; set; }

        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string CurrentPassword { get; set; }
        public string EmailOld { get; set; }
        public string Token { get; set; }
        public string Source { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Contact { get; set; }
        public string SocialId { get; set; }
    }

    [Preserve(AllMembers = true)]

    public class AspNetUserProfile
    {
        /// <summary>
        /// The constructor creates an AspNetUser so that reading profile.AspNetUser on a new object
        /// does not throw; a deserializer can still overwrite it with null.
        /// </summary>
        public AspNetUserProfile()
        {
            this.AspNetUser = new AspNetUser();
        }

        public string Id { get; set; }
        public string Email { get; set; }
        public string IdAspNetUser { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Contact { get; set; }
        public string Company { get; set; }
        public string Ocupation { get; set; }
        public string IPAddress { get; set; }
        public string UserAgent { get; set; }
        /// <summary>
        /// The spendable balance is TotalPoint minus RedeemPoint, as GiftItem computes before a
        /// redeem.
        /// </summary>
        public int TotalPoint { get; set; }
        public int RedeemPoint { get; set; }
        public int ItemsCollected { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<System.DateTime> LastUpdateDate { get; set; }
        public bool IsActive { get; set; }

        public virtual AspNetUser AspNetUser { get; set; }
        public bool IsSubscribed { get; set; }
        public Nullable<System.DateTime> VerificationDate { get; set; }
    }

    [Preserve(AllMembers = true)]

    public class AspNetUser
    {
        public AspNetUser()
        {
        }

        public string Id { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PasswordHash { get; set; }
        public string SecurityStamp { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public bool TwoFactorEnabled { get; set; }
        public Nullable<System.DateTime> LockoutEndDateUtc { get; set; }
        public bool LockoutEnabled { get; set; }
        public int AccessFailedCount { get; set; }
        public string UserName { get; set; }
    }

    [Preserve(AllMembers = true)]

    public class OAuthResponse
    {
        public OAuthResponse()
        {
        }

        /// <summary>
        /// Snake-case names match the fields of an OAuth token response; expires_in and user are
        /// kept as strings.
        /// </summary>
        public string access_token { get; set; }
        public string token_type { get; set; }
        public string expires_in { get; set; }
        public string user { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class OAuthUser
    {
        public OAuthUser()
        {
        }

        public string Id { get; set; }
        public string Role { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class HttpClientErrorResponse
    {
        public HttpClientErrorResponse()
        {
        }

        /// <summary>
        /// error and error_description match OAuth error fields; Message sits next to them in the
        /// same shape.
        /// </summary>
        public string error { get; set; }
        public string error_description { get; set; }
        public string Message { get; set; }
    }

    [Preserve(AllMembers = true)]

    public class FileContent
    {
        /// <summary>
        /// Pairs a stream body with a file name so both can be sent as HTTP content.
        /// </summary>
        public System.Net.Http.StreamContent Content { get; set; }
        public string FileName { get; set; }
    }

    [Preserve(AllMembers = true)]

    public class Headline
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public Nullable<System.DateTime> PublishDate { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<System.DateTime> LastUpdateDate { get; set; }
        public bool IsActive { get; set; }
    }

    [Preserve(AllMembers = true)]

    public class Point
    {
        /// <summary>
        /// RedeemPoints starts as an empty HashSet, so a new Point never has a null collection.
        /// </summary>
        public Point()
        {
            this.RedeemPoints = new HashSet<RedeemPoint>();
        }

        public string Id { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Value is nullable, so read it with a null check or GetValueOrDefault.
        /// </summary>
        public Nullable<int> Value { get; set; }
        public System.DateTime CreateDate { get; set; }
        public Nullable<System.DateTime> LastUpdateDate { get; set; }
        public bool IsActive { get; set; }
        public bool IsEnabled { get; set; }

        public virtual ICollection<RedeemPoint> RedeemPoints { get; set; }
    }
}
