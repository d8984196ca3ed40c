using System;
using System.Collections;
using Assets.Scripts.Framework.SceneAttach;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Picture.Requests
{
    internal class GetPicture
    {
        private const int PIC_SIZE = 200;

        private readonly Action _failureCallback;
        private readonly Action<Texture2D> _successCallback;

        public GetPicture(string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            this._successCallback = successCallback;
            this._failureCallback = failureCallback;

            // Always asks for a 200x200 picture.
            string url = "https://graph.facebook.com/" + facebookId + "/picture?width=" + PIC_SIZE + "&height=" + PIC_SIZE;
            WWW www = new WWW(url);
            SceneAttachment.AttachCoroutine(this.WaitForPicture(www));
        }

        private IEnumerator WaitForPicture(WWW www)
        {
            yield return www;
            // Each read of www.texture makes a new texture, so it is read once, and only without an error.
            Texture2D texture = www.error == null ? www.texture : null;
            // Covers network and HTTP errors.
            if (www.error != null) //handle when there is an error to get the picture (usually because we got throttled by the Facebook API)
            {
                this._failureCallback.Invoke();
            }
            else if (texture && texture.name == "" && texture.height == 8 && texture.width == 8) //Facebook returns a small black square when receiving a bad GET request
            {
                UnityEngine.Object.Destroy(texture);
                this._failureCallback.Invoke();
            }
            else
            {
                // When the texture is null and there is no error, neither callback runs, so the
                // caller is never told.
                if (texture != null)
                {
                    this._successCallback.Invoke(texture);
                }
            }
            www.Dispose();
        }
    }
}
