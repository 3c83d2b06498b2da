/*
 * Fills one leaderboard row's four text fields and colors them: first place takes priority over
 * the local player's row, which takes priority over the normal color. A row with empty player and
 * continent is marked encrypted, and Update then keeps replacing its player text with random
 * characters.
 */
using UnityEngine;
using TMPro;


public class LeadeboardLineUI : MonoBehaviour
{
    public TMP_Text rank;
    public TMP_Text continent;
    public TMP_Text player;
    public TMP_Text time;

    public Color normal;
    public Color firstPlace;
    public Color localPlace;

    public float encryptFreq = .01f;

    public bool encrypted;

    float lastEncryptionTime;

    string encryptChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ$#![]";
    public void Init(string _rank, string _time, string _player, string _continent, bool _isMine=false)
    {
        rank.text = _rank;
        continent.text = _continent;
        player.text = _player;
        time.text = _time;

        // Rank is compared as text, so only the exact string "1." counts as first place.
        if (_rank == "1.")
        {
            rank.color = firstPlace;
            continent.color = firstPlace;
            player.color = firstPlace;
            time.color = firstPlace;
        }
        else
        {
            if (_isMine)
            {
                rank.color = localPlace;
                continent.color = localPlace;
                player.color = localPlace;
                time.color = localPlace;
            }
            else
            {
                rank.color = normal;
                continent.color = normal;
                player.color = normal;
                time.color = normal;
            }
        }
        // The FSM on this object gets a "Blink" event, PLAYER for the local player's row and EXIT
        // otherwise.
        if (_isMine)
        {
            PlayMakerUtils.SendEventToGameObjectFsmByName(null, gameObject, "Blink", "PLAYER", null);
        }
        else
        {
            PlayMakerUtils.SendEventToGameObjectFsmByName(null, gameObject, "Blink", "EXIT", null);
        }
        if (_player == "" && _continent == "")
        {
            encrypted = true;
        }
        else
        {
            encrypted = false;
        }
    }
    public void Encrypt()
    {
        // Throttled by scaled game time: with encryptFreq 0.01 a new scramble appears at most
        // every 0.01 s, so at usual frame rates it changes every frame.
        if(lastEncryptionTime+encryptFreq <= Time.time)
        {
            // A fixed nine-character input gives a nine-character scramble regardless of the real
            // name.
            player.text= GetEncryptedString("AAAAAAAAA");
            lastEncryptionTime = Time.time;
        }
    }
    /// <summary>
    /// Replaces each non-space character with a random one from encryptChars, keeping spaces so the
    /// length and gaps match the input.
    /// </summary>
    public string GetEncryptedString(string _original)
    {
        string _str = "";
        for (int i = 0; i < _original.Length; i++)
        {
            if (_original[i] != ' ')
            {
                int _r = UnityEngine.Random.Range(0, encryptChars.Length);
                _str += encryptChars[_r];
            }
            else
            {
                _str += " ";
            }
        }
        return _str;
    }
    private void Update()
    {
        if (encrypted == true)
        {
            Encrypt();
        }
    }
}
