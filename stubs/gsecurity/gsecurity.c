/* Stand-in for the dongle's native library (gsecurity.dll, P/Invoked by QuanoLia.GSecurityLib):
   the entry points that the code calls. There is no dongle here, so every login and every
   check refuses: 0 is the library's "failed" answer. */

/* Login(ref ProductInfo product, string password): no dongle answers, so no login. */
int Login(void *product, const char *password)
{
    (void)product;
    (void)password;
    return 0;
}

/* SuperCheck(): no dongle is logged in, so the check fails. */
int SuperCheck(void)
{
    return 0;
}

/* Encrypt(void *buffer, int length): the dongle holds the cipher; without it nothing is encrypted. */
int Encrypt(void *buffer, int length)
{
    (void)buffer;
    (void)length;
    return 0;
}

/* Decrypt(void *buffer, int length): likewise nothing is decrypted. */
int Decrypt(void *buffer, int length)
{
    (void)buffer;
    (void)length;
    return 0;
}
