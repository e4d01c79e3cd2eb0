/*
 * Stores one XML parameter block per product family and major version, and returns the matching
 * block through GetPublicLicenseParameters. It also wraps a symmetric encryption call for product
 * keys. Each block is an AuthenticatedLicenseParameters document. Its EncryptedLicenseParameters
 * section holds a product name, an RSA public key made of Modulus and Exponent, a design
 * signature, a runtime signature and several formatting options, and is followed by an
 * authentication server address and a separate server RSA public key. Lookup is a switch over
 * ProductFamilyEnum that checks the version inside each case and changes no state.
 * EncryptProductKey passes six fixed static settings to SymmetricAlgorithms.EncryptAES and returns
 * whatever that call produces.
 */
using System.Diagnostics.CodeAnalysis;
using MivaVex.Standard.Security;
namespace MivaVex.Standard.Product
{
    /// <summary>
    /// Every member is static and there is no instance state, so callers use
    /// LicenseManager.GetPublicLicenseParameters and LicenseManager.EncryptProductKey directly. An
    /// instance of the class adds nothing. The parameter strings are the class's only data, and
    /// every caller in the process reads the same values.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// Returned for ProductFamilyEnum.TSL only when the major version is exactly 2. Of all the
        /// blocks here, this is the only one whose EncryptedLicenseParameters section has no
        /// ShortSerialNo element; every other block sets it to False. Code that reads that element
        /// will find it missing here rather than false. Like every parameter string in this class,
        /// the field is static but neither readonly nor const, so a reassignment anywhere in the
        /// class would change what every later lookup returns.
        /// </summary>
        private static string _TSL2 =
@"<AuthenticatedLicenseParameters>
	                          <EncryptedLicenseParameters>
	                            <ProductName>TSL</ProductName>
	                            <RSAKeyValue>
	                              <Modulus>3vQ9aTlvr4+zCuFMKqUl63cFu3WnyhMYBNyvco2BxWrFkaqSqqBZ/1oZXJT11tYMLsQ3SCghYjjkRmgLTMfG9AGY8JOIE5AkfmnKK+4hElWRjVY5blnY3czGTjtBJ21shDRAstx1uwbDv4TpOyeEzaNRV4xGi+Cxw9eVuJNxJYU=</Modulus>
	                              <Exponent>AQAB</Exponent>
	                            </RSAKeyValue>
	                            <DesignSignature>X01wzGeHVhXVYFzLZGSAo9RoFT3Th9ivhMLBXLSpVsV2rVVGaI2weey6GOz4EGLwsF64kX3+2QNnVrpZFC5MGsYaSCbKl0Z5PuE1+eUqZK0oKRXtOmHrepZQAd0bvn/3nSxZXGGWfBUDXMLAiePAOTJ/1F6QWTCceDxHk3+kQqM=</DesignSignature>
	                            <RuntimeSignature>rR4nssSnUdv2dITkhfcGo2X6ZPq4d4ELOyG9LwACzLCgx+avYQDE21w/EXfTWhUF9Yr61bPnCJuF1fq2t3JuWeo32k/luSp96DU+pHQBCIWba6FWBA7A7taIrHKCShIrDslmiYX8zcG8cScPtElsGloqujvdfw5EafjQK7GmdNI=</RuntimeSignature>
	                            <KeyStrength>7</KeyStrength>
	                            <ChecksumProductInfo>True</ChecksumProductInfo>
	                            <TextEncoding>Base32</TextEncoding>
	                          </EncryptedLicenseParameters>
	                          <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                          <ServerRSAKeyValue>
	                            <Modulus>2QdtoEU+2eVaTXCBPhvqsEFleugg+lHEkhe7Dcgv+TpLI1y8A4VVL0WoyHTIGrHWgaoBije0hNOQY6elq98pd7e5DU6gr6EykjgMg7FtDvJHkKCBn20Gx5JLMah70Aadfspp8HrcmAJHL/mOTew+QIe2Ss42y9MSHJkL9iPOVGs=</Modulus>
	                            <Exponent>AQAB</Exponent>
	                          </ServerRSAKeyValue>
	                          </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Selected only for an exact TSL major version of 3. Its ProductName adds a version suffix
        /// to the bare name used in _TSL2, so within the TSL family the product name text differs
        /// for each version. Its ServerRSAKeyValue modulus appears in no other block, so changing
        /// it affects TSL version 3 callers alone.
        /// </summary>
        private static string _TSL3 =
 @"<AuthenticatedLicenseParameters>
	                          <EncryptedLicenseParameters>
	                            <ProductName>TSL3</ProductName>
	                            <RSAKeyValue>
	                              <Modulus>x/zr0qVtGgzNvjlSguYg5dawJQkaWf26bzmbkRCl2p8z9l6GTboSi/bEkENFp9vXmTtphWhiWSxjREGc9/J8QO99dvZDYxll3eIjRUq6Cr2nOKmSUla3ncCLxaCrrrzu9m+KyWwr21dxvD8IdFLBHDBTs8+gdarQUqevKLgEOEE=</Modulus>
	                              <Exponent>AQAB</Exponent>
	                            </RSAKeyValue>
	                            <DesignSignature>jL61kshSHpsREWSaDV7FlBe+MTIx20pWdqYV6LwOyBw5Ne45Ho6OKd/+fDPr/SeOvkKAUk60l+xD9L9feU5QbTlzrLXUHhidAF6GwEVBge4EEXacK+QTKtEdXm9qIBxWmzUWo0k6gNfra8xn3L9kOIKw60jvyJQXscU3AgQTk8w=</DesignSignature>
	                            <RuntimeSignature>kXA6b85NGh7AL8P1wiU5Mt33lukP/HfJRZhBMCIRbpm5pgRgHXrLYDfoLGJbyycz+hWbN/FUcawfROu0d5Aaymra5WkVUqPRQqNsbm8DT4GzqnrrQdtsUKbr+6b5PkE8RMKVAXv93SzWxBUyuCIdXDT3kvo6REq6k2cw07OyEyI=</RuntimeSignature>
	                            <KeyStrength>7</KeyStrength>
	                            <ChecksumProductInfo>True</ChecksumProductInfo>
	                            <TextEncoding>Base32</TextEncoding>
	                            <ShortSerialNo>False</ShortSerialNo>
	                          </EncryptedLicenseParameters>
	                          <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                          <ServerRSAKeyValue>
	                            <Modulus>vsN/t4qp+RTm2h/bjF+IAKrJa0A0CKYsAAbOKRMKUVMz3wPP5Tv61pXPXBl4Z8jL/V4+PEYa9Km7mpi15E1Ukh4duPlI+RRRkQ1LrF+aReiaSqxtiHzyoB0mMtTKnhyrUkD8UCTby8jTADlJeVupAbJinRx3dXf47PI7mUDXRvM=</Modulus>
	                            <Exponent>AQAB</Exponent>
	                          </ServerRSAKeyValue>
	                        </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned for TSL only when the major version is exactly 4. This verbatim string mixes
        /// tabs and spaces in its indentation. That whitespace becomes part of the string but sits
        /// only between elements, so the element values are the same as in the more evenly indented
        /// blocks. Its server modulus is also used by no other block.
        /// </summary>
        private static string _TSL4 =
@"<AuthenticatedLicenseParameters>
                          <EncryptedLicenseParameters>
    	                    <ProductName>TSL4</ProductName>
    	                    <RSAKeyValue>
      	                    <Modulus>tu8Cpu0/hYlrkybPiKzQ7IiOlu6kW7x9bLo3j7EzJeQRHzRk+7kbaxG+xxV9D4yRxNNnYRfCusY5445WP+uHObkq/yJlqZTh/QjDrxzOkF6lHXdTGDW4mTeWpYIAdyQn3Nq33oM3MtVRJbYXMDN+EoGgZAemmnaf2RyWxhFy/80=</Modulus>
      	                    <Exponent>AQAB</Exponent>
    	                    </RSAKeyValue>
    	                    <DesignSignature>XR98/ni+ioEE1qvw7J4PtHS8eQwcSNp4TaQMGi8ahlfaFWs08UFxz4ZNU+fIJpqNI0XFwYPvaOq/SZYyk9ShvrSxODORGM0GFGnhdn9uOximYB23rtewtry/l4gIGI++s+IbAjTddnDbDuLk6F3FX4oYp/VQdeEBdZTtDfYRthM=</DesignSignature>
    	                    <RuntimeSignature>jSHX9tAb7LTkDvXLF9Oavnmkc9LRbF8k2mxcA1ehG5oSg7pWQTnIYiWtCFSCgggZP6hB+OLjIIubAuTXV7bF2qztq7sDX3vgF3yFZO8VQqG+uHNmDVOBSbCs2u1DDltzHlS/hjAHXR07e2/g+FsQ32PdCOqWerxY9AhsFcZLT/M=</RuntimeSignature>
    	                    <KeyStrength>7</KeyStrength>
    	                    <ChecksumProductInfo>True</ChecksumProductInfo>
    	                    <TextEncoding>Base32</TextEncoding>
    	                    <ShortSerialNo>False</ShortSerialNo>
                          </EncryptedLicenseParameters>
                          <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
                          <ServerRSAKeyValue>
    	                    <Modulus>0EuZOYF04yog7lp0jahuRCTgBEw6KUbH/JcIC9JHIekO9xtxZjxhpYYT1UW/EAFndq49hbwyRE3Xhyu6D12270ac5hFAHSTMF8KeVejYQhbvYb+2U+z6tk2+XYA5atfkDfveLqcAfqhsGowmsKp7Hi+31pLa/K4js5uOZbWLgK8=</Modulus>
    	                    <Exponent>AQAB</Exponent>
                          </ServerRSAKeyValue>
                        </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Exact match for TSL major version 5. Its ServerRSAKeyValue modulus is shared by six
        /// other blocks: _TSL6, _MIVAVEX7, _MIVAVEX8, _MIVAVEX9, _INSIGHTS1 and _SSM1. Replacing
        /// the server key here without replacing it in those six would split families that now
        /// carry one server key. Its own RSAKeyValue modulus and both signatures are unique to this
        /// version.
        /// </summary>
        private static string _TSL5 =
@"<AuthenticatedLicenseParameters>
	                      <EncryptedLicenseParameters>
	                        <ProductName>TSL5</ProductName>
	                        <RSAKeyValue>
	                          <Modulus>4JqgbyjW6x1pdtR26y6cdkebbKDSyBOyE07zP7D+9i6NBtevxzxWa9gAnBt/oTXJwlzO40Wk0yxRe7DKu/bcQARvXFtrW30yh2OQirgqrQn/Zp1Sklz/sPKWknlEbfrFPDgLNKDRG0YB2D76pikjA9dADa0AeBRJu8tq55aEHR8=</Modulus>
	                          <Exponent>AQAB</Exponent>
	                        </RSAKeyValue>
	                        <DesignSignature>PAnTO+foKK8hELk1y4Cs67undtjZd23hd/fKxIhF92mq4ADICpo5fkolR002YVQAMQQymZr2iFa5mznESzBuHl7sIdamSoXsuij2jLlwDiQv+mNuTOHOYLDZ9SL883OwQAEZTEi4xLbIBmZDTThtfJkkUD2vaTCgF2ihUTqDPcY=</DesignSignature>
	                        <RuntimeSignature>sbrJJWG4yqmDkIX3N+6IrlqeMyO/teWIRsul2H7WLwtgW8Yj31iUXPajg8QlAsIEth9wGi1na7t/a9eLWKI/VHvO//KtYMevdQNv9fVvTVvwFSuE2ncJEQTkayZ5iYR43y+OCJRZTFdNcr/V1xRtprpLqfxknnqgagETWINLMB8=</RuntimeSignature>
	                        <KeyStrength>7</KeyStrength>
	                        <ChecksumProductInfo>True</ChecksumProductInfo>
	                        <TextEncoding>Base32</TextEncoding>
	                        <ShortSerialNo>False</ShortSerialNo>
	                      </EncryptedLicenseParameters>
	                      <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                      <ServerRSAKeyValue>
	                        <Modulus>zhu8u3xIgqE4baz6A28TAmx/fmxk3iJfHlCOvGDH4XcK6dQPEpjhM6ZpNl9k+nxwap/DDmZvc2zTMVmq4bbKWP8gdLY9aVggjc1e4eL9qzB8OLDaDlAMR4Ikr3+dG/35z5biYGQZkJZ+wyi24UrvWUXYwjPA/ZSNwpV0acKafj0=</Modulus>
	                        <Exponent>AQAB</Exponent>
	                      </ServerRSAKeyValue>
	                    </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The fallback for the TSL case. GetPublicLicenseParameters returns it for version 6 and
        /// for any version outside 2 to 5. For example, TSL with version 1, 0, 7 or -3 reaches this
        /// block, because none of the four equality checks before it match. A new TSL version
        /// therefore gets these parameters until its own field and check are added above the final
        /// return.
        /// </summary>
        private static string _TSL6 =
@"<AuthenticatedLicenseParameters>
	                  <EncryptedLicenseParameters>
	                    <ProductName>TSL6</ProductName>
	                    <RSAKeyValue>
	                      <Modulus>iuaodZSHBA9AoD0UpEHv7C5WRoZBY9qczv8UpYfuF2R9MYWz7c0r8kWlM+HVDW48b/BqP7e4xHx3vB6KUrodYtc5tMFX/F7xGA3Yy43yOvlvc4vQUzAh1OMfCTxIoEBkbBxQzsVfkvKYPXLnBSsr7VTmwl3Y+WELuMgwV/+BI1U=</Modulus>
	                      <Exponent>AQAB</Exponent>
	                    </RSAKeyValue>
	                    <DesignSignature>QimDEDBIhIzVGG8XfGzNpiqeTZG9AVUY0z5gPy0fw3l5zhArGO9CWqeOfKfjlhHFz328U5ig9GftL21kLItmik7FokxTzdGUnh/k2nTkWaiwZVddhPCG4Qs59XovWPPVLRINvFY3zrf8jlDzF1l0p9cjNnkceNdjLlRl4tENGiw=</DesignSignature>
	                    <RuntimeSignature>GBicAy5PFP0XLvbQhxIzYlvLhrpvPJ/KIv6+pBiYYzdRcdTTdkOfAv/n1wbcBkuozNjEOPsOPMsj0tbC6ZYhJRRd/OPoOBR7Iy/1LPZGLmidNdqdHPC6roIh4IqdflTkVidateTJEduB/hJHOoW6v/JyWreAYvtsNhjsPqRSVdM=</RuntimeSignature>
	                    <KeyStrength>7</KeyStrength>
	                    <ChecksumProductInfo>True</ChecksumProductInfo>
	                    <TextEncoding>Base32</TextEncoding>
	                    <ShortSerialNo>False</ShortSerialNo>
	                  </EncryptedLicenseParameters>
	                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                  <ServerRSAKeyValue>
	                    <Modulus>zhu8u3xIgqE4baz6A28TAmx/fmxk3iJfHlCOvGDH4XcK6dQPEpjhM6ZpNl9k+nxwap/DDmZvc2zTMVmq4bbKWP8gdLY9aVggjc1e4eL9qzB8OLDaDlAMR4Ikr3+dG/35z5biYGQZkJZ+wyi24UrvWUXYwjPA/ZSNwpV0acKafj0=</Modulus>
	                    <Exponent>AQAB</Exponent>
	                  </ServerRSAKeyValue>
	                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned for ProductFamilyEnum.SMTK only when the major version is exactly 5. Its
        /// ServerRSAKeyValue modulus is identical to the one in _SMTK6 and appears in no other
        /// family. The two SMTK versions share a server key while keeping separate product keys and
        /// signatures.
        /// </summary>
        private static string _SMTK5 =
@"<AuthenticatedLicenseParameters>
	                  <EncryptedLicenseParameters>
	                    <ProductName>SMTK5</ProductName>
	                    <RSAKeyValue>
	                      <Modulus>zsIRz6bjWsv33YSdHTBxSbzTuYoaMiJZBm2pg4KyE9eNbChhn+ZOAhIk4wDi75Jvx2+QTfOv83LVHz6tFCgZpxeh9ITlU+kvG8YLEjFoZs4YC680VsDTLhXS80/9VHQJMaV7RHe/N3d+CIvBk7uYgJauT2cZwwIBKsJUEKcmqT0=</Modulus>
	                      <Exponent>AQAB</Exponent>
	                    </RSAKeyValue>
	                    <DesignSignature>X9/pXf/bIScx8e89pfDwHRXd42WFL2grx4hGi5CmKFJmOJKhC0HlX2soVLvx7q8UVhaLGQ8no45nd2ysjK/e0YxAOZcSK68K5+gTeDL77wSPtYHhdjuIYxhis4cWivY3ep9vxuesHLyHdnLCwmFbA0hkHFkX+H0JZlNi6EBuwh0=</DesignSignature>
	                    <RuntimeSignature>FPOKH6pb7lY3B091vyLBTand/UbqgfC2obNFFtYgkjz4FTn3OAvMM+TQGfFbewOgEu88U6IsZ63qVNh6UA6F0KtT6HiDF1zBqQ8P/KVpi8r0RF73J1hpx7qGZJvPrIESGbDJ+VVB2eBXFGCA9Dn8gUmw0mougcIg0fzQcXP4z0o=</RuntimeSignature>
	                    <KeyStrength>7</KeyStrength>
	                    <ChecksumProductInfo>True</ChecksumProductInfo>
	                    <TextEncoding>Base32</TextEncoding>
	                    <ShortSerialNo>False</ShortSerialNo>
	                  </EncryptedLicenseParameters>
	                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                  <ServerRSAKeyValue>
	                    <Modulus>mWlAOy90pbcX+PzJG7ZxbXEKGMgxo4H0eIMuDOAdNRWbPqUtjLSe5cxkecl7yU7z8ml8mM0pXpA7uXr6/vdGD76ob+NQlXODDvoSmE4ovLFLNuyR5hlPdI1nJ7MKKPS2gBik4hATyCb1XJPQmWuRibkXNR2zYiLqXtoC3A3gh+U=</Modulus>
	                    <Exponent>AQAB</Exponent>
	                  </ServerRSAKeyValue>
	                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The SMTK fallback. Every major version other than 5, including 6, gets this block, so
        /// SMTK 4 or SMTK 7 both land here. Its AuthenticationServerURL line is indented further
        /// than its sibling elements. In a verbatim string that only adds whitespace before the tag
        /// and leaves the element value unchanged.
        /// </summary>
        private static string _SMTK6 =
@"<AuthenticatedLicenseParameters>
                  <EncryptedLicenseParameters>
                    <ProductName>SMTK6</ProductName>
                    <RSAKeyValue>
                      <Modulus>2Ceho282M2m6mBqh99wWgDNk7u78yj3em37HjdDkETuUfNSeQ0aSTCHy48VhqDPlffxpfIqbAb5e15IVBs0vyDXi2G/XATgpzjwi2su/+5pUv4P/m7oWf+QBz5mAEDvLL1jsKAnXXSzcWt+WBz1QoL+vDFuAEPK4iJiIn/fy2Ok=</Modulus>
                      <Exponent>AQAB</Exponent>
                    </RSAKeyValue>
                    <DesignSignature>TCREvYTdWlhpUwuNF1uCafkPB+JEW0/sTl96cE3i3OYtxyNKRVl11Fd+hoxvJaPUqCgHo+mti75wnc4ZuEnEF9PudVvy9SUo31nFBdup8nTo47E/Wt84rpZ5v+n515R7/mMyiwLN/I0gAJcpv9R5aGV0UL1Agn7gcSfMbi/tCrs=</DesignSignature>
                    <RuntimeSignature>IXRaLXlTtM3HYSlV3GWnOsuOygReS0Lwdn9uU7w8ATlAnGd8cz3QV8aakltYRhgy+k7A+juIBn6tUmunItz/mPNatTiHNMG0mqLXeAbSQWriEcqqTqHY3tBlIT3J7yDGna1at5Lh7NY/SVORM0Br3y/os4DGdR6PQyCIhi9FCrw=</RuntimeSignature>
                    <KeyStrength>7</KeyStrength>
                    <ChecksumProductInfo>True</ChecksumProductInfo>
                    <TextEncoding>Base32</TextEncoding>
                    <ShortSerialNo>False</ShortSerialNo>
                  </EncryptedLicenseParameters>
                              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
                  <ServerRSAKeyValue>
                    <Modulus>mWlAOy90pbcX+PzJG7ZxbXEKGMgxo4H0eIMuDOAdNRWbPqUtjLSe5cxkecl7yU7z8ml8mM0pXpA7uXr6/vdGD76ob+NQlXODDvoSmE4ovLFLNuyR5hlPdI1nJ7MKKPS2gBik4hATyCb1XJPQmWuRibkXNR2zYiLqXtoC3A3gh+U=</Modulus>
                    <Exponent>AQAB</Exponent>
                  </ServerRSAKeyValue>
                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned for ProductFamilyEnum.RDGM only when the major version is exactly 3. The text
        /// inside its ProductName element does not contain the RDGM prefix of the field name.
        /// Anything that reads ProductName from this block sees that element text, not the field's
        /// name. Its server modulus is used by no other block.
        /// </summary>
        private static string _RDGM3 =
@"<AuthenticatedLicenseParameters>
	                          <EncryptedLicenseParameters>
	                            <ProductName>GWM</ProductName>
	                            <RSAKeyValue>
	                              <Modulus>x6o0yTPcawwt3JuC9XOhgZe4ANnk+S9hxdLRIoBrEj2IZIqwygn8BKbGQO8tHgBxwr4KBvog0MrGkf8LcU1h1fhkDMHsUN5SQ5UwLiQ/borm+xqz9qQlcxu2zSFO16SacAOi4Esfd4SXwPE8r7OIpS+hdPxKjRFsu/22g0W50Jk=</Modulus>
	                              <Exponent>AQAB</Exponent>
	                            </RSAKeyValue>
	                            <DesignSignature>fuXJjSyDb2BoWPFdpJp4/y/mGYmzPf9kHphkari0sf3945GqldfuZNvdyWqJXe5bA462ct/TbF/gpdlO7Yr2l6Pyy5ccpZYzLX1Nfgy8I6EBEkPdk/BA6oONLj4hGqLZvaYGEsftAMvl+yI9tZ8L1p4GaJbpv3RC8nrwptJy/rc=</DesignSignature>
	                            <RuntimeSignature>G47oniSxTjw2V0bqGY3NqZYdP8ZQQLb3VpzTwTkMlT9YK2Z2IegF+x9bkIs4ha6lUW5O/cZCl8Kuo9WTr0a2HDl0YL2MO/qRWnzKdwL9kuQSLA6PVha4k27w8WeltkirzVlP+4V+grgKFOn13zNggx7XYLAkx2ekZ45l1K130OM=</RuntimeSignature>
	                            <KeyStrength>7</KeyStrength>
	                            <ChecksumProductInfo>True</ChecksumProductInfo>
	                            <TextEncoding>Base32</TextEncoding>
	                            <ShortSerialNo>False</ShortSerialNo>
	                          </EncryptedLicenseParameters>
	                          <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                          <ServerRSAKeyValue>
	                            <Modulus>uH4+LrXZRDAKD+aKg4vKxGdBzI5rBZhn4aBwx9PPBHOsWMdDBFKwSCDGxi/TEgxEtRbNnuQ3VZTe4NZReqlaR8kuO4QWCM66xwRNyfD+QxGBV52k3OmKnkSRkBb2MmLxhyoWw2LOk5+79fw+d6au9tHIDEsIldUAPMPiIzHmi5c=</Modulus>
	                            <Exponent>AQAB</Exponent>
	                          </ServerRSAKeyValue>
	                        </AuthenticatedLicenseParameters>";


        /// <summary>
        /// The RDGM fallback. Any major version other than 3 gets this block, so RDGM 1, 2, 4 and
        /// 10 all receive the same parameters. Unlike _RDGM3, its ProductName repeats the field's
        /// suffix, and its server modulus differs from the RDGM 3 one.
        /// </summary>
        private static string _RDGM4 =
@"<AuthenticatedLicenseParameters>
                                  <EncryptedLicenseParameters>
    	                            <ProductName>RDGM4</ProductName>
    	                            <RSAKeyValue>
      	                            <Modulus>1uujkt5YaZAQILXatH4oNqX3Z5LtAqJWuCn9LyRnKkbGNEMhdxuSSv2t3oxoUuygCIhjh7Efqe/s7aebIGet/s2mYVdh0TWL2u6bCTxvrflfyGoEN2UQ40RWL16kammVys/Is1hBeZCleiEDMJfOFKlP0UWMsaLKPJnyEDmoXSc=</Modulus>
      	                            <Exponent>AQAB</Exponent>
    	                            </RSAKeyValue>
    	                            <DesignSignature>feJjY71iW4ksshGY1JUwl+Bf8YHCtIAX/l3SUAsrjiQ5BfcfCPhmmeNEzpDr3afmjMMSnJf2/GJWjawEKO7pl2BSIUQEHCMTsrgCjMjBjGzuJFvy3z5XzxxokYlewOIskejTrk++hb5TjvG88yN76W6hoTmqlwAtnAAitrlYaAQ=</DesignSignature>
    	                            <RuntimeSignature>xX1A63BApoB56deNu9+D9ujmWBBk7/clvqTz5oeav31oPJc7sT4R/KPiTorbHHZsVA8FRn5kePW7FICteWaDwc3IMlX6bWs4kq8V30WInT06f1yUCKitBDGHW+KVFTn/OxzAskicXi4GG+G0Dpso/jYo/HYIKExOpKrSbcgTemo=</RuntimeSignature>
    	                            <KeyStrength>7</KeyStrength>
    	                            <ChecksumProductInfo>True</ChecksumProductInfo>
    	                            <TextEncoding>Base32</TextEncoding>
    	                            <ShortSerialNo>False</ShortSerialNo>
                                  </EncryptedLicenseParameters>
                                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
                                  <ServerRSAKeyValue>
    	                            <Modulus>vH9NcOT385Gl9nYFv8K5u9FvyPeqXseDUGhRnL72cb4l/kB8dXYU51DBTsWi43zpgpSokH8/b4Z096E5k6QYfyBEDwKrF9y8bh4wgi4zaQRCbuErlk4x9BnvIny8dWw38QhiV9re8SaoS9IM5FBeIznZUTMbzU0q+PVu0DMu8g0=</Modulus>
    	                            <Exponent>AQAB</Exponent>
                                  </ServerRSAKeyValue>
                                </AuthenticatedLicenseParameters>";

        private static string _VDM =
@"<AuthenticatedLicenseParameters>
					  <EncryptedLicenseParameters>
						<ProductName>VDI</ProductName>
						<RSAKeyValue>
						  <Modulus>xSME5e4eH0Gdeyb+lzwKs+NMTOCYE0cNSQLNVq34aOKlMv8EU7Z+pCwEQubaVZjwbb7H7Byy3YO6AARzdb9NNKEm6lUGkuCOCPdW+XI1GBOXhyC8eKmjy+uYJ5uJJMkVpDq0U6UVSHb2Q5tmLiaOQd3v3Qn8f6vlKpy//ey/HWs=</Modulus>
						  <Exponent>AQAB</Exponent>
						</RSAKeyValue>
						<DesignSignature>NFo2pQh/hX74sDg8dIkaukqJmiDLp6qlOQbXUkU4zMxgFCl5xUB5rGzmLKfbap+bZBoceKbZT7WGQabJrCDB687IyuHHLIXbUAdgeV/2fvXE2xls+DZBfeeErI8tZP2LM7P04kxJmZK5rdlFVRlwrTKneOOgi1grVd/SepibxVk=</DesignSignature>
						<RuntimeSignature>ilxHBwMPaNTYqTJ3r1Zijxu3rjEMV4RdhBP39AOG9aJBDLWKAOhT/iafw0MyjLx+k7sbwQeHIlsNEyK62BY/h5oLQXeDtTbTACRlsB20K4ZooDBfMTyk/usJsQG7qEGmzaUUPlk2+hjfJgYjZfU8T1tZWQIEocR9vUdIURzv1OM=</RuntimeSignature>
						<KeyStrength>7</KeyStrength>
						<ChecksumProductInfo>True</ChecksumProductInfo>
						<TextEncoding>Base32</TextEncoding>
						<ShortSerialNo>False</ShortSerialNo>
					  </EncryptedLicenseParameters>
					  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
					  <ServerRSAKeyValue>
						<Modulus>q/ofmgeHhtBRDG9NpekTrqKFjADoLYTZOI3+c89Dc99U5gvkZ37yyHdwTWKHJJdB/awePzFbE1S5yhcqij+CLSeUZX+HgW0+3LvS5DZoiotyGPh2odpf1+0pwS+3Mq5HvwLOucm+/iTDBNysq9o+3S/o62m5tDoYn1SF6tQQCxM=</Modulus>
						<Exponent>AQAB</Exponent>
					  </ServerRSAKeyValue>
					</AuthenticatedLicenseParameters>";

        /// <summary>
        /// First of the nine SPDocKit blocks, selected only for major version 1. Its ProductName
        /// has no numeric suffix, while the names in _SPDOCKIT2 through _SPDOCKIT8 end in their
        /// version number. Its server modulus is unique, as are those of versions 2 and 4.
        /// </summary>
        private static string _SPDOCKIT1 =
@"<AuthenticatedLicenseParameters>
									  <EncryptedLicenseParameters>
										<ProductName>SPDoc</ProductName>
										<RSAKeyValue>
										  <Modulus>nKyj6MxSBD/FYUmFdYeyAmS9L2dOlnMi8IyEtLJz2VuNLa3yxFgkP/jpli8scy57zHwF3g6fyynkA34+pIwruJVDBmHtDN83zhKofgYbjnbrf7IsLVRplc7xZHHmmEcsLHEtLXuES1Ll4HC1oDhYJ28L1G/RkOF3BNvvvC0OU1k=</Modulus>
										  <Exponent>AQAB</Exponent>
										</RSAKeyValue>
										<DesignSignature>PDiqIhLGVPzaPK4X3hqXjR5/VDEBE5nuSg4DyxJ5PduZ23gGnYZi9hNq6XAuDJHJ6WHHtCYDSTkIFRcMfnz7YtEy7lKIjE0W1Wnf9uLpsYyR8sMqZEzWCkneqpaxYxTqYf65az/yXQUrCta7IzQpI/rvkQGbDvJKsFkZUw15ytA=</DesignSignature>
										<RuntimeSignature>PIvykD4YJoj75CodZHnm4tPhOHRW+8DQ9mFg3wU3CEoPWzqMfqh5x0JrL5/pFP6zvYTqPb4+dH/YFSVq0CZy0ZQaGTTiOs+USiuyfLTZhZOmPj7F8TI8sDv1F2TFedb1uO82PUO/7rWvIA97ude6zfbhQi6UheeZ97jM0x9SWeE=</RuntimeSignature>
										<KeyStrength>7</KeyStrength>
										<ChecksumProductInfo>True</ChecksumProductInfo>
										<TextEncoding>Base32</TextEncoding>
										<ShortSerialNo>False</ShortSerialNo>
									  </EncryptedLicenseParameters>
									  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
									  <ServerRSAKeyValue>
										<Modulus>9BX1mXjxF+Do/gtADDW8vBVx7AgGIUPvQBguxFnIMlNSz6kYOIp8LpvlWxF6FC7JmCVocXIy79+mzRsBPLXDBcWzN4ARjMcYCR847RbmYG8GE/I0ZDmjKa6L2j8bx3GIGm9oD/XF/ZEXlnfOmonHchOqmKquIqQolqLCKHt35qs=</Modulus>
										<Exponent>AQAB</Exponent>
									  </ServerRSAKeyValue>
									</AuthenticatedLicenseParameters>";

        /// <summary>
        /// Selected for SPDocKit version 2 exactly. Like _SPDOCKIT1 and _SPDOCKIT4, this block has
        /// a server modulus of its own, whereas versions 3 and 5 through 9 all carry one shared
        /// server modulus. Replacing this one therefore affects only version 2 lookups.
        /// </summary>
        private static string _SPDOCKIT2 =
@"<AuthenticatedLicenseParameters>
                                     <EncryptedLicenseParameters>
                                       <ProductName>SPDoc2</ProductName>
                                       <RSAKeyValue>
                                         <Modulus>vHO8Qxlr75yCo5p1PQgwFjtSGct0RRu98NZLkBo8siz02hVhWpXvFE+bX0k18U4cHNe4dLPUmT1iHmT5/7bDfj4XccSddf45i6eCw+DzkSMSqBA9IRBRi12TXu6Oj/TVcAV5/HtQiSGL1goHEJJeSoFsedNeBnU1nS8XF5+jzjk=</Modulus>
                                         <Exponent>AQAB</Exponent>
                                       </RSAKeyValue>
                                       <DesignSignature>YuVWqGyYdsqYZHDWvN3vens5CYVtPlUf0wsaG/IoF3HBmmSnlovsb0B2C3jA2TZwnoFXEfnCc0G6q9GcuKTLMJ0dtSj+TF22yEgj70Pgz2ho7gpr3yzNsEwQyO2MnI41VjmlPEGN+X3BCc02PiDe3maG02ClENNYNgdKx2n9V8s=</DesignSignature>
                                       <RuntimeSignature>n8vOrxUaZPnV6rQu3PG117cPDKb0DA8ALzeBW84SLPHLa1JCOepvXr6jH7tK9O2CzB/D1D+GCHcG5utFjwoGjr9Re+dp6vReFqXtWBnuL4JW+cgaggKRx7XyLsHsBl3Q8uO9tkv05K2BPcgsYNVd+48YSCLzjGZyRKnCArsm148=</RuntimeSignature>
                                       <KeyStrength>7</KeyStrength>
                                       <ChecksumProductInfo>True</ChecksumProductInfo>
                                       <TextEncoding>Base32</TextEncoding>
                                       <ShortSerialNo>False</ShortSerialNo>
                                     </EncryptedLicenseParameters>
                                     <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
                                     <ServerRSAKeyValue>
                                       <Modulus>s5pJ156LI7+KH4CasXgw8ygC7K4P9h589nWzMF5uGboIC8iFzkbTP3iedCTi4rxsP00KLWF7pKQjTOupZ7SnoRQ5+EYWweJ1xFLDeOJy5S6Yika5+JWlM20x2uKNREQHQLP336qex6ZMHEuec5mdco1xHcThLGdwaF0gPbJ/C9U=</Modulus>
                                       <Exponent>AQAB</Exponent>
                                     </ServerRSAKeyValue>
                                    </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Selected for SPDocKit version 3 exactly. Its ServerRSAKeyValue modulus is also used by
        /// ten other blocks: _SPDOCKIT5 through _SPDOCKIT9, _SQLDOCKIT6, _SQLDOCKIT7,
        /// _MivaVexPoint, _MivaVexSense and _MivaVexTrace. A server key rotation for that group has
        /// to touch all eleven strings to stay consistent.
        /// </summary>
        private static string _SPDOCKIT3 =
@"<AuthenticatedLicenseParameters>
	                                <EncryptedLicenseParameters>
	                                    <ProductName>SPDoc3</ProductName>
	                                    <RSAKeyValue>
	                                      <Modulus>sS4uR5LDk/xpOtHtf2rDxLHk/aZN8Qc8gC5lbhzELYyuGfAADciSm4CEHk6n/4+NjNnUy5lDvH0xSTBDSszw+iib5JdhQ2Jyd62AnuKUrKa0F9YnpIEkfhvd7orfU/gq3yMLmB+CALJ5IcCJ1Nx+WUuWhDFfgiwrmX16xy8Q2cM=</Modulus>
	                                      <Exponent>AQAB</Exponent>
	                                    </RSAKeyValue>
	                                    <DesignSignature>Dk4TNBLM9YWGz/GAXtqwvLr5g/UTJs5LprGoMOQ/gyHTAOvLteMd6y8KC64/crk47944EYUAqGaEImgWwfbt/TSly7RaChZ7fXLY39/X3nfY3ljaJtduaV7Mz/kOd3/lp0AYhQWD04eGmGc3x4yqwyCqebyxE2tlkG8phfD4P8I=</DesignSignature>
	                                    <RuntimeSignature>Vt7d2pW7SBmF5MYuPaIqYjfFVGwnIGu7rfoBcId1Xiy2H0J8iCW4awRcGiC+bbpAlM25DMyWwEgx7pRXZSH5qdsoLPnvkywwsRplUhA2+3RNnIoleeB8OLST7poK/wfzeVbOutw11GOb+C/rs8rW3erTF5tFgLG+7x+8b8IqnjI=</RuntimeSignature>
	                                    <KeyStrength>7</KeyStrength>
	                                    <ChecksumProductInfo>True</ChecksumProductInfo>
	                                    <TextEncoding>Base32</TextEncoding>
	                                    <ShortSerialNo>False</ShortSerialNo>
	                                  </EncryptedLicenseParameters>
	                                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                                  <ServerRSAKeyValue>
	                                    <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                                    <Exponent>AQAB</Exponent>
	                                  </ServerRSAKeyValue>
	                                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned only when SPDocKit is asked for version 4. Its server modulus breaks the shared
        /// run that _SPDOCKIT3 starts and _SPDOCKIT5 resumes, so versions 3 and 5 share a server
        /// key and version 4 does not.
        /// </summary>
        private static string _SPDOCKIT4 =
@"<AuthenticatedLicenseParameters>
                                      <EncryptedLicenseParameters>
                                        <ProductName>SPDoc4</ProductName>
                                        <RSAKeyValue>
                                          <Modulus>usoTwogBg2LicMxSUyVvoX71r6finwZ7uW/rKhvbc2y00UU363Fw66f7SGOBY8xOmKRsljquDuyom8Pa/7jgOncEW4BsWvKgjVM4dwHlhFUNxiXJ/vxLEvwYNAbW7fH9j3KGkpKBV0wVJZQiqBVscwtHm5EiB+YSS+bE0x3C4+M=</Modulus>
                                          <Exponent>AQAB</Exponent>
                                        </RSAKeyValue>
                                        <DesignSignature>OhdQ7cis9PmCE9zFoFgktsZy8oYP+O/bZa8ArbIO9tnkzTrMen5wqmGDAFzZ0KeQbgOXKc1xVVXg41mwevFp0bleXxT87R/P2wu4WIzrvum0zEgbyIWDS1HE8Zoequ0561BPJBFQvrFlKbZ8PEpoUdD6LrLDewDk24Tl8FvPDQM=</DesignSignature>
                                        <RuntimeSignature>NwWRCkbL7tbvJ3Upj47N7OpJEJWMB4qSDg8qSa749MhfqFxY5WFZE94sglgRj1mbsAW4XgxMpfIq1B9IqAyXlo6ToZHT2gcts+v66Vn2FReynHOgLpS+LyTf1d5NbTOx0jPvisawuJAQufBwSn6NUVmoeS7nfwXo14ZDRmRyvMQ=</RuntimeSignature>
                                        <KeyStrength>7</KeyStrength>
                                        <ChecksumProductInfo>True</ChecksumProductInfo>
                                        <TextEncoding>Base32</TextEncoding>
                                        <ShortSerialNo>False</ShortSerialNo>
                                      </EncryptedLicenseParameters>
                                      <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
                                      <ServerRSAKeyValue>
                                        <Modulus>wSHePsVTG4mzf60GlHciARLZ3FpAuDs9ThcxU1h/kwOf6/zKbddxk06KjDwI59w06HITV0g5aZDhp4S+kU2yYOuR+gfCnBgcJuw+wlPFxtY6uST0QndjXp0Hw01zDIxqgsgvdo8IdUgaHx3qalqU0mICTxso5FQeL+r3Ea6H/NM=</Modulus>
                                        <Exponent>AQAB</Exponent>
                                      </ServerRSAKeyValue>
                                    </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Selected for SPDocKit version 5 exactly. Its ServerRSAKeyValue repeats the shared
        /// modulus first seen in _SPDOCKIT3. Its product RSAKeyValue and signatures belong to this
        /// version alone, so both the version check and the per-version key stay meaningful.
        /// </summary>
        private static string _SPDOCKIT5 =
@"<AuthenticatedLicenseParameters>
                                    <EncryptedLicenseParameters>
                                    <ProductName>SPDoc5</ProductName>
                                    <RSAKeyValue>
                                    <Modulus>pXTM/iiFFYxcztrqKHDyFzWACpuFRBUKGcLKfUiB221Srzg+YQLl+wkNR/yTDpCfWT59nz3sVdgOW3ZtP0TSWPtSmja5x0T4ZHV7osFzYkDXo+y2W0sY5bLZc8WwbcLgB0LobRdncbdYCY28q/OTcENyTo7CeygpkMRjTpVlM7s=</Modulus>
                                    <Exponent>AQAB</Exponent>
                                    </RSAKeyValue>
                                    <DesignSignature>W93ezFW23C95KJZQlu1pbyN0mt9hmW9x68YY+GZR+iz0DnG5KZ2udPC+aG9DsvGncdLAywE6yK8wvJfzTjsS0EMyEk0jsjHNd18RqKPdpUaszChD1R0GkfDYmYKIYu3jH1b1xkpqMpAE4sDcTq0IWhzgxbv9BdGLHy2z8FVzqIg=</DesignSignature>
                                    <RuntimeSignature>OtASUyiCKHhcfTKJ38geYyl
                                    +4G2D2DmvlVMGo569BmD34ZQU/gR9F8UkmtWRKFOEfhi57XXtmVVpY4B4Ebd8WwranwaWff6HtstSnjaV1QlwzPXNz7PUgd6nHTqKaQL6A81hPltZrRnBCb9twz3WDkMyezQMi7ivDTTs7o0HJWw=</RuntimeSignature>
	                                  <KeyStrength>7</KeyStrength>
	                                  <ChecksumProductInfo>True</ChecksumProductInfo>
	                                  <TextEncoding>Base32</TextEncoding>
	                                  <ShortSerialNo>False</ShortSerialNo>
	                                </EncryptedLicenseParameters>
	                                    <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                                    <ServerRSAKeyValue>
	                                    <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                                    <Exponent>AQAB</Exponent>
	                                    </ServerRSAKeyValue>
	                              </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned for SPDocKit major version 6. It belongs to the group of SPDocKit versions that
        /// share one server modulus. Its own public key and signatures differ from the neighbouring
        /// versions, so returning the wrong version's block would pair a product with another
        /// version's key.
        /// </summary>
        private static string _SPDOCKIT6 =
@"<AuthenticatedLicenseParameters>
	                              <EncryptedLicenseParameters>
	                                <ProductName>SPDoc6</ProductName>
	                                <RSAKeyValue>
	                                  <Modulus>lcnZF9M6VVrnUvPVMHfBEl3aoMmuovnkGf4R7NF6g//6RMgAkYzNJpqTih6y/iwV/nbmpNPVVDfckixqZZSzWwhi2QALYwZYJPubmsx65W60M52mUEm9BQwXW2D184sSALZ0Sr1FEp4QlA1z1HIznmKXTQPENyAnqINU6XOcDus=</Modulus>
	                                  <Exponent>AQAB</Exponent>
	                                </RSAKeyValue>
	                                <DesignSignature>CCQuvVOL4ZQL0N81Iio3xbu+zR79G/cZplOEiRnmZjhmICoYVyeCqEdxYlIRLm1r+Gz8bbsEXNmfo2HpjPWlQY0lrRe2bJIXOIITXYvw67aUrlUnWvHD9/uu1oh2R8Uev3iSSwvmbYEmWWHSU53+CWJz4dKM4O+idGZqenqaYOQ=</DesignSignature>
	                                <RuntimeSignature>EdtdiuAeClF9aUDwWteMYKd05tYZgcPKluL+REmADuXTx50DYJoFynRKK905BscJZyDiFmWPjKegpU3SwwES3MUcpYOMeUKBRd+mFw6M+x8tI7qDXTduamh6GxkBzorfFrwmREVfI7MyHunvCOB9izypTLS/6gMtIO7Ydg68rcU=</RuntimeSignature>
	                                <KeyStrength>7</KeyStrength>
	                                <ChecksumProductInfo>True</ChecksumProductInfo>
	                                <TextEncoding>Base32</TextEncoding>
	                                <ShortSerialNo>False</ShortSerialNo>
	                              </EncryptedLicenseParameters>
	                              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                              <ServerRSAKeyValue>
	                                <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                                <Exponent>AQAB</Exponent>
	                              </ServerRSAKeyValue>
	                            </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned for SPDocKit major version 7 through an exact equality check. Versions 7 and 8
        /// keep separate fields even though both use the shared server modulus. Only the
        /// EncryptedLicenseParameters content tells them apart.
        /// </summary>
        private static string _SPDOCKIT7 =
@"<AuthenticatedLicenseParameters>
	                                  <EncryptedLicenseParameters>
	                                    <ProductName>SPDoc7</ProductName>
	                                    <RSAKeyValue>
	                                      <Modulus>jTLE/r/8YCdV3gvmc+TTA0kErQiCAMlQJd3LDtkc1QtAUmKLDGncohpuC5zZ8yHKJQcJe4GIRWNELdTJcxnZAWJ2j2T1s48MiJqcEyE7YTs3VERZxSloZrHBoshKEN9ljleojS+Dwn2ETOIITgbPRqT8EVbyi+jZbN1Kc3spsjs=</Modulus>
	                                      <Exponent>AQAB</Exponent>
	                                    </RSAKeyValue>
	                                    <DesignSignature>VhBGdbJVpNUTWALlgvvpEdrZ4EiTHcMTkUM+4sXuXN24iigdB0wZXZn/fk8WBV/YbA7UjPv9MqYGQcmTAkiWg7SQDj3bhiOPMhVy0Mbi1kwBgv2slnSk4Z1mqD/pLmSVmiQfuZ1JtQ1TBSCWvxwCYCmSTPuoNAF/osDVCqFNaw8=</DesignSignature>
	                                    <RuntimeSignature>MiHDm8ruXvZYGvNWXZNiNb6u7jyUV1UqlCZCO4gNJvO4ZrA4C9DBUHcYSUlTrt3JPZAYySQpC8qUckoVzgBDM42sEx1u36zHpxFTYmV8iPcODS4r9uOTtPxJRe02hs2OC/P5lw+MeylqHdOcC4xxpmvXWVQ60a5LXJep81kpjG4=</RuntimeSignature>
	                                    <KeyStrength>7</KeyStrength>
	                                    <ChecksumProductInfo>True</ChecksumProductInfo>
	                                    <TextEncoding>Base32</TextEncoding>
	                                    <ShortSerialNo>False</ShortSerialNo>
	                                  </EncryptedLicenseParameters>
	                                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                                  <ServerRSAKeyValue>
	                                    <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                                    <Exponent>AQAB</Exponent>
	                                  </ServerRSAKeyValue>
	                                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Last exact SPDocKit match, for major version 8. Any SPDocKit version that passes this
        /// check without matching skips to _SPDOCKIT9. A new version 9 check is not needed, because
        /// 9 already reaches the fallback.
        /// </summary>
        private static string _SPDOCKIT8 =
@"<AuthenticatedLicenseParameters>
	                              <EncryptedLicenseParameters>
	                                <ProductName>SPDoc8</ProductName>
	                                <RSAKeyValue>
	                                  <Modulus>yUCgwaFo3SMt63ktSPL+jaYsUwQI4qyK5WC61qyhmHdX7QBTODVp7ms3XIjAu3Z4+EDQHqrnsCluYgtDpE5fzhQ0AtfSMV6DGOXx6QzCeYc1qvCtRfN2y3QAcBqAhL7wNHloaFwa3tMcSBrOZROmJ1DikyFhCy4KQb0cnCj8QY8=</Modulus>
	                                  <Exponent>AQAB</Exponent>
	                                </RSAKeyValue>
	                                <DesignSignature>KFPPyoZ01fm3jOzVXgS485utVEEvJNs1OIF3gay/zf/RuLo4ZPf2kOxYHMDIUuQAE3SMjEFZVe83JPPQwE99zBHNErazotqQt0f+NjqX8YqZZo/Ew2svLOv5b7l+QMi+HXAJTztDS3jekT/Ehq5wvo/PV3bX7XpOCpackdtpR0g=</DesignSignature>
	                                <RuntimeSignature>FVk7f1U4+onYbvPm2JaF6ltD5Z7xNhsjVt0al64Xze94FqsGWlkeSOfBQaYwbbamuO3ntjKwrLqA0AiStFnO0EJEtFiPwEeK5qeZKy/OjxkIVTxcOuF2n0Q/cDScyjTqmJrDKyAFg8Dbh82sXi6Ap9E9nVjJK0m1kbpdbPM1Xmc=</RuntimeSignature>
	                                <KeyStrength>7</KeyStrength>
	                                <ChecksumProductInfo>True</ChecksumProductInfo>
	                                <TextEncoding>Base32</TextEncoding>
	                                <ShortSerialNo>False</ShortSerialNo>
	                              </EncryptedLicenseParameters>
	                              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                              <ServerRSAKeyValue>
	                                <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                                <Exponent>AQAB</Exponent>
	                              </ServerRSAKeyValue>
	                            </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The SPDocKit fallback. It is returned for version 9 and for any value not between 1 and
        /// 8. For example, a request for SPDocKit 10 or 0 fails all eight equality checks and
        /// receives this block. Its ProductName text drops the numeric suffix used by versions 2 to
        /// 8.
        /// </summary>
        private static string _SPDOCKIT9 =
@"<AuthenticatedLicenseParameters>
	                              <EncryptedLicenseParameters>
	                                <ProductName>SPDocKit</ProductName>
	                                <RSAKeyValue>
	                                  <Modulus>q8UASFdeflub8P3sh/tz+p0fzb+bAQknGf6P6Rl0MuyCmQmSLHlQHdfcrqgiYOJFcSyoBOSRrP6cT8Xy4AoDVraGiHcA7efG53sxe4jvLpGtA/wj5bWEbWLNNXM0QhhmJtIsAbCf5RcSGlyXMDTgOnN3ur1bObpU7Z4sdT4cO+0=</Modulus>
	                                  <Exponent>AQAB</Exponent>
	                                </RSAKeyValue>
	                                <DesignSignature>II/f/aIaPPnr6CoSg1KdQBWfhw9DvrJssMNqFH/5KHajoVsPyugEVSPZCeilIGf5TJXJHT0hwnKUqeZebQ0+YjTIKpfS4aceMrs1r2Zv7KTX8q4aKOXm8xkzHhJObf5Tkg9Do5XbyEemACmQyFFP1kLuzMbxWcqspZ+Cb8CQm9w=</DesignSignature>
	                                <RuntimeSignature>Otj9+Csx3UEeb8cH8DXac1fAqtzBCncCTqLjEsG1QsnL7Y1sayrCocaN0MbQQ+J568IHTLvkSsPfpnlNz11gOTuYVGWdybm4acmcNOMjDq7wLuPoCA5CRxTRYAOaf93lVbsMCpMbp7DIKlbcAmRadrt6Vd7zvXe/6DSF6E+ryCQ=</RuntimeSignature>
	                                <KeyStrength>7</KeyStrength>
	                                <ChecksumProductInfo>True</ChecksumProductInfo>
	                                <TextEncoding>Base32</TextEncoding>
	                                <ShortSerialNo>False</ShortSerialNo>
	                              </EncryptedLicenseParameters>
	                              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                              <ServerRSAKeyValue>
	                                <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                                <Exponent>AQAB</Exponent>
	                              </ServerRSAKeyValue>
	                            </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned for ProductFamilyEnum.SQLDocKit only when the major version is exactly 6. It
        /// carries the same server modulus as _SPDOCKIT3 and its group, while its product key and
        /// signatures are its own.
        /// </summary>
        private static string _SQLDOCKIT6 =
@"<AuthenticatedLicenseParameters>
	                                  <EncryptedLicenseParameters>
	                                    <ProductName>SQLDoc6</ProductName>
	                                    <RSAKeyValue>
	                                      <Modulus>qbtXRyyGui6RUUTGxupP5FuVADJx0Ak8idUqz71QuvRSi6yXVOwl781c+UaRFPlE1Kz6k/+32I/4tjnhuD7lwS7fFsHsaqvZNa6gkziNY7O1ZMlNMtVH5S5TBjjilYUCSngy1n1BMmlIHM/6Wfi2V5GDceT27gX84x1lU64IPBc=</Modulus>
	                                      <Exponent>AQAB</Exponent>
	                                    </RSAKeyValue>
	                                    <DesignSignature>KUzWz1GBqOtudbhPCV841E9F6AiPwcRLgtmiWqXBAvOwt2bloOtj62vttskiraY/emDD+LdYmbz+HbyN7yB5+cNHuWCimB7rWd73XUxkiFXPDpfRCoLqGytYl8CX3rlF7kipqUPVhlIrWGXOYOnKlvfYTnBDeY+mzz29Q2vBlH4=</DesignSignature>
	                                    <RuntimeSignature>kmgHlEsIL6ul66ghLys8dfLNuRhj1nZOTSrCB6SyhHzmJPj8yu7fZOTVMPlRAFhvel1JpsG86Jx7xSbtyh3OZAX9dWSTiNkXsNDZo5IEmyYtGqlosgh97GHanM4R+0SCr4JT+Q8of2NzjHzYI9ZZNefBirOm5vkVeXzgt28wDWQ=</RuntimeSignature>
	                                    <KeyStrength>7</KeyStrength>
	                                    <ChecksumProductInfo>True</ChecksumProductInfo>
	                                    <TextEncoding>Base32</TextEncoding>
	                                    <ShortSerialNo>False</ShortSerialNo>
	                                  </EncryptedLicenseParameters>
	                                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                                  <ServerRSAKeyValue>
	                                    <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                                    <Exponent>AQAB</Exponent>
	                                  </ServerRSAKeyValue>
	                                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The SQLDocKit fallback. Every version other than 6 gets this block, so a request for
        /// SQLDocKit 5, 7 or 8 returns the same string. Adding a block for an earlier version needs
        /// its own check ahead of the final return.
        /// </summary>
        private static string _SQLDOCKIT7 =
@"<AuthenticatedLicenseParameters>
	                                          <EncryptedLicenseParameters>
	                                            <ProductName>SQLDoc7</ProductName>
	                                            <RSAKeyValue>
	                                              <Modulus>xInZvOESTxVkcJX5W7V0CemY6qc+VNLMNjwFXByrFjcWvUJuvrGvigwXPkT2FPyXUf4XXqCP4YTnqkF0VE/vUS0z3BBENuK/Zxl8O9zAgEZraVYi+lRvjtxvDMA3KZvRrUbiJsSNpNkNwKCzPGtyzsV4w9eviytaoazjHFYz5Q0=</Modulus>
	                                              <Exponent>AQAB</Exponent>
	                                            </RSAKeyValue>
	                                            <DesignSignature>InysE2NDf/sFN43xkY59ycAcPFh+rDzjXKp2O+OWMkmq/CW09lPU5oOjWb225iPa5ss4vLG2vlNn7koQwv1ztNHQbTFPucIUKv3NecPHrwKTEuUeRO/v1VtgGMXQ7vXGIU7nyynDlrxUXGg73s+LyF9E6B8Bj4jIXEecuX8OB7I=</DesignSignature>
	                                            <RuntimeSignature>NXeNpWBlRc7IlWyVpREcavF/x6u538bY0iA/WhyX7L5ck7aLakevBPTzpd2D0QbiS7TPmWceO3NoRumj1mJpQWt4maHbiw5H+l58FQe1D6JJlACGIxN7SGD8tW8B2cUqHRwIq0RmPFtW1vnMNBB0+g7/Tn+TZo3TfZOIO3JCv5Q=</RuntimeSignature>
	                                            <KeyStrength>7</KeyStrength>
	                                            <ChecksumProductInfo>True</ChecksumProductInfo>
	                                            <TextEncoding>Base32</TextEncoding>
	                                            <ShortSerialNo>False</ShortSerialNo>
	                                          </EncryptedLicenseParameters>
	                                          <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                                          <ServerRSAKeyValue>
	                                            <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                                            <Exponent>AQAB</Exponent>
	                                          </ServerRSAKeyValue>
	                                        </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The only GovKitO365 block. GetPublicLicenseParameters returns it without reading the
        /// version, so versions 1, 3 and 10 all get these parameters. Its ServerRSAKeyValue opening
        /// tag and Modulus element share one source line, which changes only whitespace inside the
        /// string. Its server modulus is unique to this block.
        /// </summary>
        private static string _GOVKITO365_3 =
 @"<AuthenticatedLicenseParameters>
                  <EncryptedLicenseParameters>
                    <ProductName>GTO3</ProductName>
                    <RSAKeyValue>
                      <Modulus>1R/vIzT7kdVqZs52Bran2709tBGe0sz9wEqbyg3kYpWnUxNx3ItdaLPBqKWRKcRLEmAIG9KmGtX49nn18BAR6oqJ2QPTpf47rMFIwIIt/ESTXyFiS4Ny2qWpnuspzFdsAb4FLEV1vhd/Ftb8XWrIFACURq1FszbaTt3C6PEwSJU=</Modulus>
                      <Exponent>AQAB</Exponent>
                    </RSAKeyValue>
                    <DesignSignature>tc7wEboiZ6Uum3sC2UxpHjfwJKfpcIqsQmwJ+WsyvYOGXOirmH3OPb4wpHrOX1WauAgF1CL7BVUIqyUeCNLfriQzUhf4eveXOGePx//aWM7D2rqiGzJ1OlQcuZ2igXVBTPAdt/ff7qTu/nvFWrN9wLQQkBNx85A6VmJD1fXOev4=</DesignSignature>
                    <RuntimeSignature>AFR8hhXpIJVHCz2olYKB9/Q9qhB0L2B3Hm76pXIdHj/XHjokxNYEaDkzVhP2DOZ/JYjTQRRC+gisg3E0Q/1Dw2vgAHxmwsVGIa+sDh+7kptIvtYCKRcCUkbr4J6wLr85PiKF0BQkH2e0i1ic0bnJzQmv8LJssuEkxXsVNpWxyog=</RuntimeSignature>
                    <KeyStrength>7</KeyStrength>
                    <ChecksumProductInfo>True</ChecksumProductInfo>
                    <TextEncoding>Base32</TextEncoding>
                    <ShortSerialNo>False</ShortSerialNo>
                  </EncryptedLicenseParameters>
                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
                  <ServerRSAKeyValue>                    <Modulus>psRbk5rvYPdgqoqL6u1NVOY3DUiJnQDNJ2JncXuNNswqswpm8CfvOJR6Gu6Sp2cm42Rf4bWI73rpOEkQLXJfdhEsG9FcpVnF2Q0cKVVa/gld11rC/rZtvXOijlEmoNX+taNWsHDBuQRtINLlHYN4nW4s/hQtj/PFvXoSAcs+AIc=</Modulus>
                    <Exponent>AQAB</Exponent>
                  </ServerRSAKeyValue>
                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned for ProductFamilyEnum.MivaVex only when the major version is exactly 7. Its
        /// server modulus is the one shared with _TSL5, _TSL6, the other two MivaVex version
        /// blocks, _INSIGHTS1 and _SSM1.
        /// </summary>
        private static string _MIVAVEX7 =
@"<AuthenticatedLicenseParameters>
	              <EncryptedLicenseParameters>
	                <ProductName>MivaVex7</ProductName>
	                <RSAKeyValue>
	                  <Modulus>tuX6W3XjGmE7sqGgbQj2dGNAcalRhj81uZuuYSO2DKgIKplPouLay4nrbBZ5G5Jh6UmnS62Whj3fao8c6wWYYCz4kcIXVIc2gvDk10NKFigz5FuQW1EYByod05ksJ0DGMGzVS8Zg1+IY+kRXx+UIPrFpTHV8dpyMtdNzDpHHkjc=</Modulus>
	                  <Exponent>AQAB</Exponent>
	                </RSAKeyValue>
	                <DesignSignature>cLz6XG8bqeZpTNn3CMLjTt1uBNG1KT9T50mWz3tm/vgfXHZYriKjFIaXamPm0/B2+CCuv1qoNSC5oWS69nfhzeQJY6fF5KXubFAxtC+5Tq5Qy4joBPUfaHHL1kS44fzKszhC5Bq7UmYRETVGY24UiZJ0DarDCzRwhrKuuNQwX1U=</DesignSignature>
	                <RuntimeSignature>Y5Z/JuV+3IJI5wzpPw3fXL3jetjodpDRnAlvfRG727rFU+JHcByK56iwlh9n0Z5UDTN5Wj99t5e5ZT3UTiFq25NlcaaCwp3pwdXvlj7fMHcwnBcLcCPxNOZigv3P7xupCRdEhAiPZMBwwdTsx3n6NSKaabiHq3kU9eu3vj13VD8=</RuntimeSignature>
	                <KeyStrength>7</KeyStrength>
	                <ChecksumProductInfo>True</ChecksumProductInfo>
	                <TextEncoding>Base32</TextEncoding>
	                <ShortSerialNo>False</ShortSerialNo>
	              </EncryptedLicenseParameters>
	              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	              <ServerRSAKeyValue>
	                <Modulus>zhu8u3xIgqE4baz6A28TAmx/fmxk3iJfHlCOvGDH4XcK6dQPEpjhM6ZpNl9k+nxwap/DDmZvc2zTMVmq4bbKWP8gdLY9aVggjc1e4eL9qzB8OLDaDlAMR4Ikr3+dG/35z5biYGQZkJZ+wyi24UrvWUXYwjPA/ZSNwpV0acKafj0=</Modulus>
	                <Exponent>AQAB</Exponent>
	              </ServerRSAKeyValue>
	            </AuthenticatedLicenseParameters>";

        /// <summary>
        /// Returned for MivaVex major version 8 exactly. It has its own product public key and
        /// signatures, and it shares the server modulus used by _MIVAVEX7 and _MIVAVEX9.
        /// </summary>
        private static string _MIVAVEX8 =
@"<AuthenticatedLicenseParameters>
	              <EncryptedLicenseParameters>
	                <ProductName>MivaVex8</ProductName>
	                <RSAKeyValue>
	                  <Modulus>tBB2MgncVExPkg60Pw1zwvVkijzf6SWACq1ASkrock9aun8B7EpbsZu2lGyjR3qVD6DmqNpelouh+cIwX+hNE1mn2JesIgTQ5wfaVqBjdw2fPidW+UxclJzN/0RehbN2lDqqXX8zZ9Tjuf1Gy2DiGavuPZvXHvBAhgD0GSaYqO0=</Modulus>
	                  <Exponent>AQAB</Exponent>
	                </RSAKeyValue>
	                <DesignSignature>rq+9TK4XH166Rli9fFJXKf8sBzgKDyOUx82IdHfYaNwN7ZNqpHElCWJ8YGl81/nXzgNVx/ZCmS5eowZBu/efG1rmL1v1vqeYO/CvAJO7fDEDjNltnpDX1G19ZiCfe3bsfhL8uCLzmQdf8oe49kZKisQzYMA/ka+U2eACMWpRzz8=</DesignSignature>
	                <RuntimeSignature>BIEcC1R6T8UZV/8LGDvvc6S0J9I49DTc6yfL7xaIk3siOO2lPb+h2S2rkT/QHijiV6poSK+yPK8zplnOKkzHDmPxtDiBlv2VN6OkgBQvCziZLTEYZI4mKKHlomyzuaMa56+++j+SGwwbFIE86lzlG8UKaKJG8tIBchOcmBqYsYk=</RuntimeSignature>
	                <KeyStrength>7</KeyStrength>
	                <ChecksumProductInfo>True</ChecksumProductInfo>
	                <TextEncoding>Base32</TextEncoding>
	                <ShortSerialNo>False</ShortSerialNo>
	              </EncryptedLicenseParameters>
	              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	              <ServerRSAKeyValue>
	                <Modulus>zhu8u3xIgqE4baz6A28TAmx/fmxk3iJfHlCOvGDH4XcK6dQPEpjhM6ZpNl9k+nxwap/DDmZvc2zTMVmq4bbKWP8gdLY9aVggjc1e4eL9qzB8OLDaDlAMR4Ikr3+dG/35z5biYGQZkJZ+wyi24UrvWUXYwjPA/ZSNwpV0acKafj0=</Modulus>
	                <Exponent>AQAB</Exponent>
	              </ServerRSAKeyValue>
	            </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The MivaVex fallback. Any major version other than 7 or 8 returns this block, including
        /// 9, 10 and 0. For example, MivaVex 6 fails both checks and receives these version 9
        /// parameters.
        /// </summary>
        private static string _MIVAVEX9 =
@"<AuthenticatedLicenseParameters>
	              <EncryptedLicenseParameters>
	                <ProductName>MivaVex9</ProductName>
	                <RSAKeyValue>
	                  <Modulus>vrMSLB854xvO7F59d/Cqv9gubdZRv1PhLBpejNboKNxgcMDNTamKz/P1fmsmYu4zvgyjoKLLDO1dGe74VnlhKa1Ftz1AQm7P/1D5NAesgL69tASr7f7b25Kcmi8pRQE6IaoaQ5/VwucMf7h39XHAnqCUgu2yX59VJ+t1LT0L/IE=</Modulus>
	                  <Exponent>AQAB</Exponent>
	                </RSAKeyValue>
	                <DesignSignature>TtT4yCRVzR+UnpzWmt7FErkuCIsVDSztK7kYVkSliZpXj1jp0CqufAvFKCSnyaeu/88UoNrUHXgX/7p+4Li9C2WIZHEsMWGOZG6PDIARx1ht2j22Ahm/vxbH8bi1p6C+i69tkiZLnf2J/vuvIpW9OHgspBM2vZly1x52McAovGI=</DesignSignature>
	                <RuntimeSignature>JIOimWxkWwFeDzD6hGy8QciXD6sOUlYH34jz20WxeBCHcuz+L/dO7mqzWkOLXiYMn7uUjFrWCQ1467+ovUAOPUzNFFk5BkUZz6vWyvymLUFoKCge4NwB5dfft2LSzfZXrZb2GhacQD1iTd3og76g+LuKqwnOfXCSmNlAf/Sm7c4=</RuntimeSignature>
	                <KeyStrength>7</KeyStrength>
	                <ChecksumProductInfo>True</ChecksumProductInfo>
	                <TextEncoding>Base32</TextEncoding>
	                <ShortSerialNo>False</ShortSerialNo>
	              </EncryptedLicenseParameters>
	              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	              <ServerRSAKeyValue>
	                <Modulus>zhu8u3xIgqE4baz6A28TAmx/fmxk3iJfHlCOvGDH4XcK6dQPEpjhM6ZpNl9k+nxwap/DDmZvc2zTMVmq4bbKWP8gdLY9aVggjc1e4eL9qzB8OLDaDlAMR4Ikr3+dG/35z5biYGQZkJZ+wyi24UrvWUXYwjPA/ZSNwpV0acKafj0=</Modulus>
	                <Exponent>AQAB</Exponent>
	              </ServerRSAKeyValue>
	            </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The only block for ProductFamilyEnum.Shell, returned whatever version is passed. Its
        /// server modulus appears in no other block, so it forms a server key group of one.
        /// </summary>
        private static string _SHELL1 =
@"<AuthenticatedLicenseParameters>
	              <EncryptedLicenseParameters>
	                <ProductName>Shell1</ProductName>
	                <RSAKeyValue>
	                  <Modulus>oldnxNW5jXh64wXVpse67E9iEQVSHzlniHsqpV40hZCPPR64IOf2BfSippBWhyqVJOzWP3CFG4XfznZ5mJNWwYtQKeBSfmvdC5fczigkQwTlOBdm4u10AMzZ5mbIeFf7dlJBTlUopn8m6VjddY6zEZoHXLUSwbNvVKHm/sEF/LM=</Modulus>
	                  <Exponent>AQAB</Exponent>
	                </RSAKeyValue>
	                <DesignSignature>NdyP0BZrfX10Md4nVHEo4KeTAhSv9DpmnziO60jO/cqryqyIMkS3vX89ujws+kmtx35mTb1tEeWPn5L3xox9m69VxpXi2P5EgyEfVYKLI56bMJZss2pkwEJgkNHb/Dd9QKxdZbkFfYD2btFi7CsF+9rx/U0zLqxevFzpPK1nU9E=</DesignSignature>
	                <RuntimeSignature>DcLhHtM8V7MjuonxgSNFKRXzu8P6n+QA+zvL7rLEL5doKNFU/KmGmfriQXDmVGoXi7hT5MNBB9ivugfbjVWKic3vnFYgTLpyJrqc6TMbprdYXl7aOBbk3L7UUFQamhlFkCyyt6vYwhe2uOwsYwA4YdoLE3qLBI3ni+a6L5iUNag=</RuntimeSignature>
	                <KeyStrength>7</KeyStrength>
	                <ChecksumProductInfo>True</ChecksumProductInfo>
	                <TextEncoding>Base32</TextEncoding>
	                <ShortSerialNo>False</ShortSerialNo>
	              </EncryptedLicenseParameters>
	              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	              <ServerRSAKeyValue>
	                <Modulus>uQoscpy+EH4/aSdydP1k/k6A5+/cMNYbGqZB7J9T7V+cH1drg+Kp2mnsM2AFsP3F5068zoJvxCka6Acwfq6SsZu3pYND/uFumN26G/lSvMJVsO8+Q9M+RKUgDmLB1QTlSdm3Ih8MetaMNygFq6qBx24vEMrH/x/q9GxtQQDMfqk=</Modulus>
	                <Exponent>AQAB</Exponent>
	              </ServerRSAKeyValue>
	            </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The only block for ProductFamilyEnum.Insights, returned whatever version is passed. It
        /// shares its server modulus with the TSL 5 and 6 blocks, the MivaVex version blocks and
        /// _SSM1.
        /// </summary>
        private static string _INSIGHTS1 =
@"<AuthenticatedLicenseParameters>
                  <EncryptedLicenseParameters>
                    <ProductName>Insights1</ProductName>
                    <RSAKeyValue>
                      <Modulus>64YHaOBPCSTY7dkNlkeAwYMf18fFp4aJVG/puKPFdL4Y3D8wx7nhHyeqky/CLOFPeHsNk/i+DINFNYpqcZakROjCefJqIlOxM9p7O+gD1P1RIbcBH4Na+Apdwq2EwGG8pUBgdNSokiF5gV6cKI7nzzH6OtzUhcOnUJifrqVv2A0=</Modulus>
                      <Exponent>AQAB</Exponent>
                    </RSAKeyValue>
                    <DesignSignature>lpNRWZ1DJp6iuWkXwyfPEtdR/C936o1KAVx8OdzYP3Io+ZsZNdhGapAQkNz2/TI6EFXxRvR9hiJvGW0SZAtf2ZGY0dd+FwSITPazYGzB+5OmWtZmdH+4GXxQlNHMs1odxlsyaBnbOesP/k6HdbpG4xB4svhc4jaUizqY858V+IM=</DesignSignature>
                    <RuntimeSignature>QZDVURK+jBp5B6mKWMOV1q2pAGov9FcoU5EVQlDlyC+HrIaBg1E1XIIYDuwp73Vi1YDIBH5mBdnCz0wnZcFXu/kEc3LONg1rPWogN73sh7p6SxozqrwoPgzbwNHn65subzNsNaqhKKpETvQ1EeulUSnK5xjiUy2awRtw1NeznUo=</RuntimeSignature>
                    <KeyStrength>7</KeyStrength>
                    <ChecksumProductInfo>True</ChecksumProductInfo>
                    <TextEncoding>Base32</TextEncoding>
                    <ShortSerialNo>False</ShortSerialNo>
                  </EncryptedLicenseParameters>
                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
                  <ServerRSAKeyValue>
                    <Modulus>zhu8u3xIgqE4baz6A28TAmx/fmxk3iJfHlCOvGDH4XcK6dQPEpjhM6ZpNl9k+nxwap/DDmZvc2zTMVmq4bbKWP8gdLY9aVggjc1e4eL9qzB8OLDaDlAMR4Ikr3+dG/35z5biYGQZkJZ+wyi24UrvWUXYwjPA/ZSNwpV0acKafj0=</Modulus>
                    <Exponent>AQAB</Exponent>
                  </ServerRSAKeyValue>
                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The only block for ProductFamilyEnum.SSM, returned whatever version is passed. The text
        /// in its ProductName element is longer than the field name and does not repeat it, so code
        /// that reads the element sees that text. It shares the server modulus used by _INSIGHTS1.
        /// </summary>
        private static string _SSM1 =
@"<AuthenticatedLicenseParameters>
                  <EncryptedLicenseParameters>
                    <ProductName>SecurityManager1</ProductName>
                    <RSAKeyValue>
                      <Modulus>wHyRLaw4CHAa0dhCMQ8l1SQVbqMMDmiNe+zRejKMkZqYHiUXxJdVjfhhWgboplvM73CZcTt6nNTmkm3R/fmHNTmcPTCStMNureAo4DNvtNdLo+2DN8ZITLoeaP5/EoY4mppKmuUShNj1XZNeOa6pgNG8pPYl11skyqFjR83blpc=</Modulus>
                      <Exponent>AQAB</Exponent>
                    </RSAKeyValue>
                    <DesignSignature>BwK0lVTGlixEK5gZy0peryU56GZuq3iQdZEFQxH+hE9vATQPtSHfQTmaEPWbnaLz5unk4vgEGM+zXouGgw4b/E/mfHAq8xpYj5iOZVTURlElp/V1876wB/y0A5FXZaT1Iz8BqtbVtqI2IVnPpXYqvIcPVdrV0+CkbiOWVkwDvOE=</DesignSignature>
                    <RuntimeSignature>NvJYQ0pq6mbMPShM+Itp0oY09FLCwfNgF5OAtHO4tkcE28pseJhxsmyx5EuQRAI/OQVApsm96R8zlaCqIMT2Tiz0v+yBaar6tBI6lFwAgyUrnXGtDAyaoTkUmL7SlxpBXzDVTy7i61fmreFXlT7wtYpa76IwBS0cUm1IYeyWj8A=</RuntimeSignature>
                    <KeyStrength>7</KeyStrength>
                    <ChecksumProductInfo>True</ChecksumProductInfo>
                    <TextEncoding>Base32</TextEncoding>
                    <ShortSerialNo>False</ShortSerialNo>
                  </EncryptedLicenseParameters>
                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
                  <ServerRSAKeyValue>
                    <Modulus>zhu8u3xIgqE4baz6A28TAmx/fmxk3iJfHlCOvGDH4XcK6dQPEpjhM6ZpNl9k+nxwap/DDmZvc2zTMVmq4bbKWP8gdLY9aVggjc1e4eL9qzB8OLDaDlAMR4Ikr3+dG/35z5biYGQZkJZ+wyi24UrvWUXYwjPA/ZSNwpV0acKafj0=</Modulus>
                    <Exponent>AQAB</Exponent>
                  </ServerRSAKeyValue>
                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The only block for ProductFamilyEnum.MivaVexPoint, returned whatever version is passed.
        /// Unlike most fields here, the name is in mixed case rather than upper case. It uses the
        /// server modulus shared with the SPDocKit and SQLDocKit group.
        /// </summary>
        private static string _MivaVexPoint =
@"<AuthenticatedLicenseParameters>
	              <EncryptedLicenseParameters>
	                <ProductName>MivaVexPoint</ProductName>
	                <RSAKeyValue>
	                  <Modulus>1kpeoAW6QQ6V9n1fA/KG9u89XCKCXA83M1iApky69/NHZuIGGl0qU+1E6TeBFraoggSqzX9fEKM7p03OOenrY5r59Bfw+5gVya1FLOhUNJHbMsr07lpAY/epGvYYTclrCYu4k/930M7qNZpU2Pmmo/gLKkltvbQfvXOl7aRIylc=</Modulus>
	                  <Exponent>AQAB</Exponent>
	                </RSAKeyValue>
	                <DesignSignature>FyTAdQhXDkPuih108qloqk2a0xvJva/bFKyyry/OcEgYswqs775LRe8ocBp3TiDBQFJ+tXiKnhFpCN0k2tpxizys2vIZOvFY62+RVmm9xVcpCUGMErPNLCfDxmVprMIBa5aizoRAR8FSvfSE6H7NycISzz6hFPr/G1d8EzFRl3Y=</DesignSignature>
	                <RuntimeSignature>QCjYEWRNsvLMaUHQNOmZ6TWY2Zt3BLq9AnqQ/KD4rzKOIAY1sfhFdjlRjjKXKg9cKmtlV/hGNcyyd6RznzXSjp8+1oC1nT5A4L7iB9+s2QkRLw3zx0bKfoX1uYnwDgHNUm8dRfACro7XXYZGtCb3FOAFUVuCHb6qv3LkyJTTBug=</RuntimeSignature>
	                <KeyStrength>7</KeyStrength>
	                <ChecksumProductInfo>True</ChecksumProductInfo>
	                <TextEncoding>Base32</TextEncoding>
	                <ShortSerialNo>False</ShortSerialNo>
	              </EncryptedLicenseParameters>
	              <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	              <ServerRSAKeyValue>
	                <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                <Exponent>AQAB</Exponent>
	              </ServerRSAKeyValue>
	            </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The only block for ProductFamilyEnum.MivaVexSense, returned whatever version is passed.
        /// Its product key and signatures are distinct from those of the other two mixed-case
        /// MivaVex blocks, while its server modulus is the same.
        /// </summary>
        private static string _MivaVexSense =
@"<AuthenticatedLicenseParameters>
	                  <EncryptedLicenseParameters>
	                    <ProductName>MivaVexSense</ProductName>
	                    <RSAKeyValue>
	                      <Modulus>v49BzmFTn88LD2u5lWAi0JVZ70217H/4dDvBbMMTMSnb7w6e+J44Cd2ztmvQFgM2ypKzxsdqyYbD+rpZL6+x6zhOBqHdjlxU4zD54dzNiEmEFeLOkzDq92jizXKKL0gFoEXD9gDXxS2w9qdm+iFYKcK+c8eLMHkuU4fizqVg6sc=</Modulus>
	                      <Exponent>AQAB</Exponent>
	                    </RSAKeyValue>
	                    <DesignSignature>vpYMALDqIHbpHZIQ5TB8zg2OppUPGKeKny4lnTazB9IC+99Jf4khzrFZ9a//rDT/yCzHCKS1wLT8Vx2x2if/xQQH+YifR7gocsxSKKSxio1soTLwP6zyqcXYErLCJjpJzCwVWa9183JC3IFYFCSdBQj64YbyLNGm/5ybT+0iF3c=</DesignSignature>
	                    <RuntimeSignature>E0NDRtJdWJIadV0q+CTsnpTBUaiXlYnKdMYuTvV8Zbsh3lK8Bmxqk8R5sZCxCKgGMr7N7obis6Z1sptrfftAjvH6wzADlMXatGrh8YBifPWYhZpxqv6koiMcH1w92T0ketWSjQCuD4TlMg9TsmLatxnWK9szHtCt5QMrOAM2oNI=</RuntimeSignature>
	                    <KeyStrength>7</KeyStrength>
	                    <ChecksumProductInfo>True</ChecksumProductInfo>
	                    <TextEncoding>Base32</TextEncoding>
	                    <ShortSerialNo>False</ShortSerialNo>
	                  </EncryptedLicenseParameters>
	                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                  <ServerRSAKeyValue>
	                    <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                    <Exponent>AQAB</Exponent>
	                  </ServerRSAKeyValue>
	                </AuthenticatedLicenseParameters>";

        /// <summary>
        /// The only block for ProductFamilyEnum.MivaVexTrace, returned whatever version is passed.
        /// Like _MivaVexPoint and _MivaVexSense, it belongs to the large group that shares one
        /// server modulus.
        /// </summary>
        private static string _MivaVexTrace =
@"<AuthenticatedLicenseParameters>
	                  <EncryptedLicenseParameters>
	                    <ProductName>MivaVexTrace</ProductName>
	                    <RSAKeyValue>
	                      <Modulus>hw0mcP1Bi7P8WkoriPbvVz3qXWGJ2Hc+jitaTDlhUyreYWldeSX+Xx/S6q3oUld/mCmMtqFQHi+ouIiwgwVpSPfAMF6aaBM8opLKsDg6BXlOcYW5zFhxGtDIw3bR2H2rRsI27ktxyrvN4IFOpVyu1sNkglwu3j+arL+Kk/5Xots=</Modulus>
	                      <Exponent>AQAB</Exponent>
	                    </RSAKeyValue>
	                    <DesignSignature>B+2hbFMLQvExUJVQYj0K78AipiWI7Jnedbd84e4Ao0TBfK+edJ9rOe02dTvncpRpCNZdGvGPujYsbG+sqLzVXlazUkz/PSLx+CwnuBsfPIf/zHjQf7pzt3Wy+5E7SKdlT/O0ZmZKqxi1i6UYwQeLmvXdTKEBoKuhiyY0ld8ZvEA=</DesignSignature>
	                    <RuntimeSignature>NS1sv7/yl/+vtVfHiCkgMGe5gUBo93mFuo5SM9oJdWNS0Ahi7dY1DKUchgZaAmz4LQeuImVGqHvBYDgoVSsg7oK0nHBmH/4uesYm90Krrn0pXqgCatRl6VwbIre4CMH3tSzeDbo81BhtU3sGpTEpSIPerlF4owke+SwRFIDaxlQ=</RuntimeSignature>
	                    <KeyStrength>7</KeyStrength>
	                    <ChecksumProductInfo>True</ChecksumProductInfo>
	                    <TextEncoding>Base32</TextEncoding>
	                    <ShortSerialNo>False</ShortSerialNo>
	                  </EncryptedLicenseParameters>
	                  <AuthenticationServerURL>https://licensing.example/A/AuthenticationService.asmx</AuthenticationServerURL>
	                  <ServerRSAKeyValue>
	                    <Modulus>wFSRP0gpeRojxhySJ6ZXstkG7/l20yDUuPEz87HVQFhZ3Apmg/r4+ee9aPwHNYwHY8W8/xNXd9eBZn3hohgZco5fvaDCYMVsndPpYhsEpIQFmNtFPBFoX2Y/vbQizNP7GEhHVV7u3wQTsVFikNf9sQDHualOqxDCuqirmKpdwWE=</Modulus>
	                    <Exponent>AQAB</Exponent>
	                  </ServerRSAKeyValue>
	                </AuthenticatedLicenseParameters>";

        #region RJINDAEL CRYPTO PARAMETERS

        /// <summary>
        /// The first of six settings that EncryptProductKey passes by position, in this order, to
        /// SymmetricAlgorithms.EncryptAES. This one fills the passphrase argument. Changing any of
        /// the six changes the input to every later encryption call.
        /// </summary>
        private static string _rjindaelPassPhrase = "<PASSPHRASE>";
        /// <summary>
        /// Passed as the salt argument, second in the call. Like the other five settings, it is
        /// static and is read again on every call, so all product keys are encrypted with the same
        /// salt value.
        /// </summary>
        private static string _rjindaelSalt = "<SALT>";
        /// <summary>
        /// Passed as a hash algorithm name string, not as an algorithm object. The callee must
        /// recognise this exact text, so renaming or changing its case may change what the callee
        /// does with it.
        /// </summary>
        private static string _rjindaelHash = "SHA1";
        /// <summary>
        /// Passed unchanged as the iteration count. Every call uses the same count, so the work
        /// done per call does not vary with the product key.
        /// </summary>
        private static int _rjindaelNumIterations = 1;
        /// <summary>
        /// Passed unchanged as the initVector argument, as a string. Because it never changes
        /// between calls, two calls with the same productKey give EncryptAES identical inputs.
        /// </summary>
        private static string _rjindaelInitVector = "IV-PLACEHOLDER16";
        /// <summary>
        /// Passed as the key size. 256 is one of the three key lengths, in bits, that AES defines
        /// (128, 192 and 256).
        /// </summary>
        private static int _rjindaelKeySize = 256;

        #endregion

        /// <summary>
        /// Maps a product family and major version to one of the XML parameter strings above, or
        /// null when the family has no case. Versioned families compare the number for equality
        /// against each known version in turn and fall back to their last listed field when nothing
        /// matches. Families with one block ignore the number entirely. The string is returned as
        /// stored, with no parsing or copying of the XML.
        /// </summary>
        public static string GetPublicLicenseParameters(ProductFamilyEnum productFamily, int majorVersionNumber)
        {
            // Each case returns directly, so no case falls through to the next and control reaches
            // the final null only for a family value with no case. An undefined enum value, such
            // as an integer cast to ProductFamilyEnum, also ends there.
            switch (productFamily)
            {
                // Eight exact checks cover versions 1 to 8. For example, version 4 fails the first
                // three checks and returns _SPDOCKIT4, while version 12 fails all eight and gets
                // _SPDOCKIT9.
                case ProductFamilyEnum.SPDocKit:
                    if (majorVersionNumber == 1) return _SPDOCKIT1;
                    if (majorVersionNumber == 2) return _SPDOCKIT2;
                    if (majorVersionNumber == 3) return _SPDOCKIT3;
                    if (majorVersionNumber == 4) return _SPDOCKIT4;
                    if (majorVersionNumber == 5) return _SPDOCKIT5;
                    if (majorVersionNumber == 6) return _SPDOCKIT6;
                    if (majorVersionNumber == 7) return _SPDOCKIT7;
                    if (majorVersionNumber == 8) return _SPDOCKIT8;
                    return _SPDOCKIT9;
                // Only version 6 has its own block. Every other number, including 7, returns
                // _SQLDOCKIT7.
                case ProductFamilyEnum.SQLDocKit:
                    if (majorVersionNumber == 6) return _SQLDOCKIT6;
                    return _SQLDOCKIT7;
                // Version 1 is not listed, so TSL 1 falls through the checks for 2 to 5 and
                // receives _TSL6, the newest TSL block, rather than the oldest.
                case ProductFamilyEnum.TSL:
                    if (majorVersionNumber == 2) return _TSL2;
                    if (majorVersionNumber == 3) return _TSL3;
                    if (majorVersionNumber == 4) return _TSL4;
                    if (majorVersionNumber == 5) return _TSL5;
                    return _TSL6;
                // No version check: every GovKitO365 request gets the same block, so passing 0 or
                // a negative number is harmless here.
                case ProductFamilyEnum.GovKitO365:
                    return _GOVKITO365_3;
                // Version 5 is the only exact match. SMTK 4 and SMTK 6 both return _SMTK6.
                case ProductFamilyEnum.SMTK:
                    if (majorVersionNumber == 5) return _SMTK5;
                    return _SMTK6;
                // Version 3 is the only exact match. Every other RDGM version returns _RDGM4.
                case ProductFamilyEnum.RDGM:
                    if (majorVersionNumber == 3) return _RDGM3;
                    return _RDGM4;
                // Versions 7 and 8 have exact matches. Any other number returns _MIVAVEX9, so
                // MivaVex 6 also gets the version 9 parameters.
                case ProductFamilyEnum.MivaVex:
                    if (majorVersionNumber == 7) return _MIVAVEX7;
                    if (majorVersionNumber == 8) return _MIVAVEX8;
                    return _MIVAVEX9;
                // This case and the five after it each have a single block and ignore
                // majorVersionNumber.
                case ProductFamilyEnum.Shell:
                    return _SHELL1;
                case ProductFamilyEnum.Insights:
                    return _INSIGHTS1;
                case ProductFamilyEnum.SSM:
                    return _SSM1;
                case ProductFamilyEnum.MivaVexPoint:
                    return _MivaVexPoint;
                case ProductFamilyEnum.MivaVexSense:
                    return _MivaVexSense;
                case ProductFamilyEnum.MivaVexTrace:
                    return _MivaVexTrace;
            }

            // Reached only when productFamily matches none of the cases above. Callers that pass a
            // family without a case receive null rather than an exception, so they must check the
            // result before using it as XML.
            return null;
        }

        /// <summary>
        /// Tells coverage tools to leave this method out of their reports; the attribute comes from
        /// System.Diagnostics.CodeAnalysis, which is the reason for the using at the top.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static string EncryptProductKey(string productKey)
        {
            // Passes productKey together with the six static settings, in the order passphrase,
            // salt, hash name, iteration count, init vector and key size. It returns EncryptAES's
            // result as is, without checking productKey for null or empty first.
            return SymmetricAlgorithms.EncryptAES(productKey, _rjindaelPassPhrase, _rjindaelSalt,
                _rjindaelHash, _rjindaelNumIterations, _rjindaelInitVector, _rjindaelKeySize);
        }

    }
}
